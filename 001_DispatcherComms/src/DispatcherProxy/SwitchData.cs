/*
 * One ThrowSwitch request: route, switch on that route and requested state.
 */
using DispatcherComms.MessagesFromDispatcher;

namespace DispatcherComms.DispatcherProxy
{
    public class SwitchData
    {
        public int Route { get; set; }
        public int SwitchID { get; set; }
        public ESwitchState SwitchState { get; set; }
    }
}
