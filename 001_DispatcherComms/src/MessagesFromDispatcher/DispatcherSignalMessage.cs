/*
 * Data contract for one signal change request; only the three DataMember properties are
 * serialized: route, signal and indication.
 */
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromDispatcher
{
    [DataContract]
    public class DispatcherSignalMessage
    {
        [DataMember]
        public int Route { get; set; }
        [DataMember]
        public int SignalID { get; set; }
        [DataMember]
        public ESignalIndication SignalIndication { get; set; }
    }
}
