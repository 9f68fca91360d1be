/*
 * Event data for the simulation time and the client flag.
 */
using System;

namespace DispatcherComms.Run8Proxy
{
    public class SimulationStateEventArgs : EventArgs
    {
        public DateTime SimulationTime { get; set; }
        public bool IsClient { get; set; }
    }
}
