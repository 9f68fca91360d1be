/*
 * Wraps one permission change as an ICommand: Execute builds a DispatcherPermissionMessage from
 * Permission and AIPermission and sends it through Dispatcher, and any exception from that call,
 * including an unset Dispatcher, is reported once through Callback.MessageFailed.
 */
using System;
using DispatcherComms.DispatcherProxy;
using DispatcherComms.MessagesFromZalnedex;

namespace DispatcherComms.Commands
{
    internal class DispatcherPermissionCommand : ICommand
    {
        internal IWCFDispatcher Dispatcher { get; set; }
        internal ISendMessageCallback Callback { get; set; }

        internal EDispatcherPermission Permission { get; set; }
        internal bool AIPermission { get; set; }

        public void Execute()
        {
            try
            {
                Dispatcher.PermissionUpdate(new DispatcherPermissionMessage() { Permission = Permission, AIPermission = AIPermission });
            }
            catch (Exception)
            {
                Callback.MessageFailed();
            }
        }
    }
}
