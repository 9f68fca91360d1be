/*
 * Sends a list of signal indications for one route to the dispatcher callback as a single
 * SignalsMessage, and reports any failure to Callback.
 */
using System;
using System.Collections.Generic;
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.MessagesFromZalnedex;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    internal class SignalsCommand : ICommand
    {
        internal IWCFDispatcher Dispatcher { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        internal List<ESignalIndication> Signals { get; set; }
        internal int Route { get; set;}

        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                // A null Dispatcher throws inside the try and is reported as a failed send; an
                // empty list is still sent.
                Dispatcher.SetSignals(new SignalsMessage() { Signals = Signals, Route = Route } );
            }
            catch (Exception)
            {
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
