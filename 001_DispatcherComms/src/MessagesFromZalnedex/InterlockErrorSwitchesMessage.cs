/*
 * Data contract listing the switch IDs in interlock error on one route, which is sent once for the
 * whole list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromZalnedex
{
    [DataContract]
    public class InterlockErrorSwitchesMessage
    {
        [DataMember]
        public int Route { get; set; }
        [DataMember]
        public List<int> InterlockErrorSwitches { get; set; }
    }
}
