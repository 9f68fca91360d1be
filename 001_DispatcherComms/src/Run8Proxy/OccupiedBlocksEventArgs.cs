/*
 * Event data for one route's occupied blocks and its open manual switch blocks, kept as two lists.
 */
using System;
using System.Collections.Generic;

namespace DispatcherComms.Run8Proxy
{
    public class OccupiedBlocksEventArgs : EventArgs
    {
        public int Route { get; set; }
        public List<int> OccupiedBlocks { get; set; }
        public List<int> OpenManualSwitchBlocks { get; set; }
    }
}
