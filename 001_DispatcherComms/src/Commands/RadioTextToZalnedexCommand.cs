/*
 * Sends one radio text, with its channel, through Zalnedex when Execute runs, which needs the
 * properties set first; any exception from the send is swallowed and reported only as
 * Callback.MessageFailed.
 */
using DispatcherComms.MessagesFromZalnedex;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    internal class RadioTextToZalnedexCommand : ICommand
    {
        internal IWCFZalnedex Zalnedex { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        internal string Text { get; set; }
        internal int Channel { get; set; }

        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                // A null Zalnedex skips the send silently, and Callback is not told.
                if (Zalnedex != null)
                    Zalnedex.RadioText(new RadioTextMessage() { Channel = Channel, Text = Text });
            }
            catch
            {
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
