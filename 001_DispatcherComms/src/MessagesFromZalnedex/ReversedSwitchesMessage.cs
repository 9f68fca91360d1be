/*
 * Data contract listing the reversed switch IDs of one route, which is sent once for the whole
 * list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromZalnedex
{
    [DataContract]
    public class ReversedSwitchesMessage
    {
        [DataMember]
        public int Route { get; set; }
        [DataMember]
        public List<int> ReversedSwitches { get; set; }
    }
}
