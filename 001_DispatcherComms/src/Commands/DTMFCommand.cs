/*
 * Forwards a tone string with its channel, tower description and DTMF type to the dispatcher
 * callback as a single DTMFMessage when Execute runs.
 */
using System;
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.MessagesFromZalnedex;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    internal class DTMFCommand : ICommand
    {
        internal IWCFDispatcher Dispatcher { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        internal string Tone { get; set; }
        internal int Channel { get; set; }
        internal string TowerDescription { get; set; }
        internal EDTMFType DTMFType { get; set; }
        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                // Dispatcher is not checked for null here, so a missing channel throws inside the
                // try and is reported through Callback like any other send failure.
                Dispatcher.DTMF(new DTMFMessage() { Channel = Channel, Tone = Tone, TowerDescription = TowerDescription, DTMFType = DTMFType });
            }
            catch (Exception)
            {
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
