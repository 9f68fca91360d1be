/*
 * Data contract for one DTMF report: channel, tone string, tower description and EDTMFType, which
 * comes from the MessagesFromDispatcher namespace.
 */
using System.Runtime.Serialization;
using DispatcherComms.MessagesFromDispatcher;

namespace DispatcherComms.MessagesFromZalnedex
{
    [DataContract]
    public class DTMFMessage
    {
        [DataMember]
        public int Channel { get; set; }
        [DataMember]
        public string Tone { get; set; }
        [DataMember]
        public string TowerDescription { get; set; }
        [DataMember]
        public EDTMFType DTMFType { get; set; }
    }
}
