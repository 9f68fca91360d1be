/*
 * Sends a switch index and a route to the Zalnedex endpoint through TransportPlayer in a
 * TransportPlayerMessage when Execute runs.
 */
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    internal class TransportPlayerCommand : ICommand
    {
        internal IWCFZalnedex Zalnedex { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        internal int SwitchIndex { get; set; }
        internal int Route { get; set; }

        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                // The call is skipped without notice when the endpoint is null; exceptions are
                // reported to Callback.
                if (Zalnedex != null)
                    Zalnedex.TransportPlayer(new TransportPlayerMessage() { SwitchIndex = SwitchIndex, Route = Route } );
            }
            catch
            {
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
