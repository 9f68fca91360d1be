/*
 * Event data for one received radio text: channel and text.
 */
using System;

namespace DispatcherComms.Run8Proxy
{
    public class RadioTextEventArgs : EventArgs
    {
        public int Channel { get; set; }
        public string Text { get; set; }
    }
}
