/*
 * Wraps one TrainData record in a TrainDataMessage, sends it to the dispatcher callback through
 * UpdateTrainData, and routes any exception to Callback.
 */
using System;
using DispatcherComms.MessagesFromZalnedex;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    internal class TrainDataCommand : ICommand
    {
        internal IWCFDispatcher Dispatcher { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        /// <summary>
        /// DispatcherProxy builds this record anew on each SendTrainData call from that method's
        /// arguments.
        /// </summary>
        internal TrainData Train { get; set; }

        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                Dispatcher.UpdateTrainData(new TrainDataMessage() { Train = Train });
            }
            catch (Exception)
            {
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
