/*
 * Sends one train ID to the Zalnedex endpoint as an AIRecrewTrainMessage when Execute runs, and
 * does nothing if no endpoint is set.
 */
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    internal class AIRecrewTrainCommand : ICommand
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
                    Zalnedex.AIRecrewTrain(new AIRecrewTrainMessage() { TrainID = TrainID });
            }
            catch
            {
                // Any exception from the call is reported to Callback instead of leaving Execute.
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
