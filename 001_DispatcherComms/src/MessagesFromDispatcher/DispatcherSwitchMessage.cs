/*
 * Data contract for one switch throw request: route, switch ID and target state, each a
 * DataMember.
 */
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromDispatcher
{
    [DataContract]
    public class DispatcherSwitchMessage
    {
        [DataMember]
        public int Route { get; set; }
        [DataMember]
        public int SwitchID { get; set; }
        [DataMember]
        public ESwitchState SwitchState { get; set; }
    }
}
