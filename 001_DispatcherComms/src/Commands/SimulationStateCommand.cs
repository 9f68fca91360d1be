/*
 * Sends the simulation time and the IsClient flag to the dispatcher callback in one
 * SimulationStateMessage when Execute runs.
 */
using System;
using DispatcherComms.MessagesFromZalnedex;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    internal class SimulationStateCommand : ICommand
    {
        internal IWCFDispatcher Dispatcher { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        internal DateTime SimulationTime { get; set; }
        internal bool IsClient { get; set; }

        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                Dispatcher.SendSimulationState(new SimulationStateMessage() { SimulationTime = SimulationTime, IsClient = IsClient });
            }
            catch (Exception)
            {
                // Any exception, a null Dispatcher included, goes to Callback.MessageFailed, which
                // DispatcherProxy answers by closing and reopening its host.
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
