/*
 * Event data for a DTMF report; its fields match DTMFMessage, and ElvaTro forwards them in this
 * order.
 */
using System;
using DispatcherComms.MessagesFromDispatcher;

namespace DispatcherComms.Run8Proxy
{
    public class DTMFEventArgs : EventArgs
    {
        public int Channel { get; set; }
        public string Tone { get; set; }
        public string TowerDescription { get; set; }
        public EDTMFType DTMFType { get; set; }
    }
}
