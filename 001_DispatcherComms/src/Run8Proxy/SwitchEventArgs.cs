/*
 * Route plus switch IDs; ElvaTro reads these in four switch-list events.
 */
using System;
using System.Collections.Generic;

namespace DispatcherComms.Run8Proxy
{
    public class SwitchEventArgs : EventArgs
    {
        public int Route { get; set; }
        public List<int> SwitchIDs { get; set; }
    }
}
