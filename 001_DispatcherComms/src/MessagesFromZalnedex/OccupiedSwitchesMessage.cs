/*
 * Data contract listing the occupied switch IDs of one route, which is sent once for the whole
 * list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromZalnedex
{
    [DataContract]
    public class OccupiedSwitchesMessage
    {
        [DataMember]
        public int Route { get; set; }
        [DataMember]
        public List<int> OccupiedSwitches { get; set; }
    }
}
