/*
 * Data contract for a TransportPlayerToBlock request: route and block detector ID.
 */
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromDispatcher
{
    [DataContract]
    public class TransportPlayerToBlockMessage
    {
        [DataMember]
        public int Route { get; set; }
        [DataMember]
        public int BlockDetectorID { get; set; }
    }
}
