/*
 * Sends a train ID together with the RelinquishAITrainWhenStopped flag to the Zalnedex endpoint in
 * a RelinquishAITrainMessage when Execute runs.
 */
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    internal class RelinquishAITrainCommand : ICommand
    {
        internal IWCFZalnedex Zalnedex { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        internal int TrainID { get; set; }
        internal bool RelinquishAITrainWhenStopped { get; set; }

        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                // With no endpoint set, the request is dropped without notice; exceptions from the
                // call are reported to Callback instead.
                if (Zalnedex != null)
                    Zalnedex.RelinquishAITrain(new RelinquishAITrainMessage() { TrainID = TrainID, RelinquishAITrainWhenStopped = RelinquishAITrainWhenStopped });
            }
            catch
            {
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
