/*
 * Wraps one unlocked-switch report as an ICommand: Execute sends UnlockedSwitches and Route in an
 * UnlockedSwitchesMessage through Dispatcher.SetUnlockedSwitches, and any exception from that
 * call, including an unset Dispatcher, leads to one Callback.MessageFailed call.
 */
using System;
using System.Collections.Generic;
using DispatcherComms.DispatcherProxy;
using DispatcherComms.MessagesFromZalnedex;

namespace DispatcherComms.Commands
{
    internal class UnlockedSwitchesCommand : ICommand
    {
        internal IWCFDispatcher Dispatcher { get; set; }
        internal ISendMessageCallback Callback { get; set; }

        internal List<int> UnlockedSwitches { get; set; }
        internal int Route { get; set; }

        public void Execute()
        {
            try
            {
                Dispatcher.SetUnlockedSwitches(new UnlockedSwitchesMessage() { UnlockedSwitches = UnlockedSwitches, Route = Route });
            }
            catch (Exception)
            {
                Callback.MessageFailed();
            }
        }
    }
}
