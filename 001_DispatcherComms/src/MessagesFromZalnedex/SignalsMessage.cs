/*
 * Data contract for one route's signal indications as a list of ESignalIndication; the list
 * carries no signal IDs, only an order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using DispatcherComms.MessagesFromDispatcher;

namespace DispatcherComms.MessagesFromZalnedex
{
    [DataContract]
    public class SignalsMessage
    {
        [DataMember]
        public int Route { get; set; }
        [DataMember]
        public List<ESignalIndication> Signals { get; set; }
    }
}
