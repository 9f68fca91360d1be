/*
 * Event data for a permission change: level and AI flag, as in DispatcherPermissionMessage.
 */
using System;
using DispatcherComms.MessagesFromZalnedex;

namespace DispatcherComms.Run8Proxy
{
    public class DispatcherPermissionEventArgs : EventArgs
    {
        public EDispatcherPermission Permission { get; set; }
        public bool AIPermission { get; set; }
    }
}
