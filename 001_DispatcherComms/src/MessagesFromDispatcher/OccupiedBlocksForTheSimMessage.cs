/*
 * Data contract for the dispatcher's occupied detector indices on one route; the simulator side
 * keeps them per route.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromDispatcher
{
    [DataContract]
    public class OccupiedBlocksForTheSimMessage
    {
        [DataMember]
        public int Route { get; set; }
        [DataMember]
        public List<int> OccupiedDetectorIndices { get; set; }
    }
}
