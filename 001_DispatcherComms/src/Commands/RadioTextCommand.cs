/*
 * Sends one line of text on a given radio channel to the dispatcher callback as a
 * RadioTextMessage.
 */
using System;
using DispatcherComms.MessagesFromZalnedex;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    internal class RadioTextCommand : ICommand
    {
        internal IWCFDispatcher Dispatcher { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        /// <summary>
        /// Nothing here checks the text for null or length.
        /// </summary>
        internal string Text { get; set; }
        internal int Channel { get; set; }

        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                Dispatcher.RadioText(new RadioTextMessage() { Text = Text, Channel = Channel });
            }
            catch (Exception)
            {
                // Failures, including a null Dispatcher, go to Callback.MessageFailed instead of
                // escaping Execute.
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
