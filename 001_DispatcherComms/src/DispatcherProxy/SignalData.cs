/*
 * One ChangeSignal request: route, signal on that route and the indication asked for.
 */
using DispatcherComms.MessagesFromDispatcher;

namespace DispatcherComms.DispatcherProxy
{
    public class SignalData
    {
        public int Route { get; set; }
        public int SignalID { get; set; }
        public ESignalIndication SignalIndication { get; set; }
    }
}
