/*
 * Packs a signal ID, its requested indication and a route number into one DispatcherSignalMessage
 * and passes it to the Zalnedex endpoint when Execute runs.
 */
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    internal class ChangeSignalCommand : ICommand
    {
        internal IWCFZalnedex Zalnedex { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        internal int SignalID { get; set; }
        internal ESignalIndication SignalIndication { get; set; }
        internal int Route { get; set; }

        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                // A null endpoint makes Execute a silent no-op rather than a reported failure.
                if (Zalnedex != null)
                    Zalnedex.ChangeSignal(new DispatcherSignalMessage() { SignalID = SignalID, SignalIndication = SignalIndication, Route = Route } );
            }
            catch
            {
                // Exceptions from the call are reported to Callback and not rethrown.
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
