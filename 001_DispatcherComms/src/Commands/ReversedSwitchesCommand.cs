/*
 * Wraps one reversed-switch report as an ICommand: Execute sends ReversedSwitches and Route in a
 * ReversedSwitchesMessage through Dispatcher.SetReversedSwitches and turns any exception from that
 * call, including an unset Dispatcher, into one Callback.MessageFailed call.
 */
using System;
using System.Collections.Generic;
using DispatcherComms.DispatcherProxy;
using DispatcherComms.MessagesFromZalnedex;

namespace DispatcherComms.Commands
{
    internal class ReversedSwitchesCommand : ICommand
    {
        internal IWCFDispatcher Dispatcher { get; set; }
        internal ISendMessageCallback Callback { get; set; }

        internal List<int> ReversedSwitches { get; set; }
        internal int Route { get; set; }

        public void Execute()
        {
            try
            {
                Dispatcher.SetReversedSwitches(new ReversedSwitchesMessage() { ReversedSwitches = ReversedSwitches, Route = Route });
            }
            catch (Exception)
            {
                Callback.MessageFailed();
            }
        }
    }
}
