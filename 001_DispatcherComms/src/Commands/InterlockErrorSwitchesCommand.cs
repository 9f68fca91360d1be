/*
 * Delivers the list of switch numbers flagged with interlock errors on one route to the dispatcher
 * callback through SetInterlockErrorSwitches, in a single message.
 */
using System;
using System.Collections.Generic;
using DispatcherComms.MessagesFromZalnedex;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    public class InterlockErrorSwitchesCommand : ICommand
    {
        internal IWCFDispatcher Dispatcher { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        internal List<int> InterlockErrorSwitches { get; set; }
        internal int Route { get; set; }

        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                // A null Dispatcher throws inside the try, so it is reported through Callback in
                // the same way as a transport error; an empty list is still sent.
                Dispatcher.SetInterlockErrorSwitches(new InterlockErrorSwitchesMessage() { InterlockErrorSwitches = InterlockErrorSwitches, Route = Route });
            }
            catch (Exception)
            {
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
