/*
 * Sends one train ID and its Hold flag to the Zalnedex endpoint in a HoldAITrainMessage, skipping
 * the call when no endpoint is set.
 */
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    internal class HoldAITrainCommand : ICommand
    {
        internal IWCFZalnedex Zalnedex { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        internal int TrainID { get; set; }
        internal bool Hold { get; set; }

        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                if (Zalnedex != null)
                    Zalnedex.HoldAITrain(new HoldAITrainMessage() { TrainID = TrainID, Hold = Hold });
            }
            catch
            {
                // Any exception from the call goes to Callback.MessageFailed rather than out of
                // Execute.
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
