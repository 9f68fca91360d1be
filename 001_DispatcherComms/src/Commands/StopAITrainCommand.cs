/*
 * Asks the Zalnedex endpoint to stop one train by ID through a StopAITrainMessage; a missing
 * endpoint skips the call, and exceptions go to Callback.
 */
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    internal class StopAITrainCommand : ICommand
    {
        internal IWCFZalnedex Zalnedex { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        internal int TrainID { get; set; }

        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                if (Zalnedex != null)
                    Zalnedex.StopAITrain(new StopAITrainMessage() { TrainID = TrainID });
            }
            catch
            {
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
