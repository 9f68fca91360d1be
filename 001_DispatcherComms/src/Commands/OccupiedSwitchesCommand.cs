/*
 * Pushes the occupied switch numbers for one route to the dispatcher callback in a single
 * OccupiedSwitchesMessage when Execute runs.
 */
using System;
using System.Collections.Generic;
using DispatcherComms.MessagesFromZalnedex;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    internal class OccupiedSwitchesCommand : ICommand
    {
        internal IWCFDispatcher Dispatcher { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        internal List<int> OccupiedSwitches { get; set; }
        internal int Route { get; set; }

        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                Dispatcher.SetOccupiedSwitches(new OccupiedSwitchesMessage() { OccupiedSwitches = OccupiedSwitches, Route = Route });
            }
            catch (Exception)
            {
                // Catching every exception keeps the caller running; Callback decides how to
                // recover, which in DispatcherProxy means reopening its host.
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
