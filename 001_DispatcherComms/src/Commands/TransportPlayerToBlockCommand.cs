/*
 * Wraps one teleport request as an ICommand that goes the other way, to the Zalnedex service:
 * Execute sends BlockDetectorID and Route in a message, and any exception becomes a
 * Callback.MessageFailed call.
 */
using DispatcherComms.DispatcherProxy;
using DispatcherComms.MessagesFromDispatcher;

namespace DispatcherComms.Commands
{
    internal class TransportPlayerToBlockCommand : ICommand
    {
        internal IWCFZalnedex Zalnedex { get; set; }
        internal ISendMessageCallback Callback { get; set; }

        internal int BlockDetectorID { get; set; }
        internal int Route { get; set; }

        public void Execute()
        {
            try
            {
                // With Zalnedex unset the command does nothing and reports no failure.
                if (Zalnedex != null)
                {
                    Zalnedex.TransportPlayerToBlock(new TransportPlayerToBlockMessage() { BlockDetectorID = BlockDetectorID, Route = Route });
                }
            }
            catch
            {
                Callback.MessageFailed();
            }
        }
    }
}
