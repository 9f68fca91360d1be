/*
 * Data contract for one route's occupied blocks and, in a second, independent list, its open
 * manual switch blocks.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromZalnedex
{
    [DataContract]
    public class OccupiedBlocksMessage
    {
        [DataMember]
        public int Route { get; set; }
        [DataMember]
        public List<int> OccupiedBlocks { get; set; }
        [DataMember]
        public List<int> OpenManualSwitchBlocks { get; set; }
    }
}
