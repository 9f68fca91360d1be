/*
 * Data contract for the simulation clock time and whether the sending side is a client.
 */
using System;
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromZalnedex
{
    [DataContract]
    public class SimulationStateMessage
    {
        [DataMember]
        public DateTime SimulationTime { get; set; }
        [DataMember]
        public bool IsClient { get; set; }
    }
}
