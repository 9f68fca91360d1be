/*
 * Data contract for a TransportPlayer request: route and switch index.
 */
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromDispatcher
{
    [DataContract]
    public class TransportPlayerMessage
    {
        [DataMember]
        public int Route { get; set; }
        [DataMember]
        public int SwitchIndex { get; set; }
    }
}
