/*
 * Event data for one route's signal indications, a list without signal IDs.
 */
using System;
using System.Collections.Generic;
using DispatcherComms.MessagesFromDispatcher;

namespace DispatcherComms.Run8Proxy
{
    public class SignalEventArgs : EventArgs
    {
        public int Route { get; set; }
        public List<ESignalIndication> Signals { get; set; }
    }
}
