/*
 * Event data carrying one train's TrainData, which ElvaTro flattens field by field.
 */
using System;
using DispatcherComms.MessagesFromZalnedex;

namespace DispatcherComms.Run8Proxy
{
    public class TrainDataEventArgs : EventArgs
    {
        public TrainData Train { get; set; }
    }
}
