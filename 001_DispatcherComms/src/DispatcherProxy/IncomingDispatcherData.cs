/*
 * A batch of dispatcher requests handed over by GetIncomingDispatcherData. Each list holds every
 * request of one kind, and each transport property holds a single request; the tests expect a kind
 * with no requests to be null, not empty.
 */
using System.Collections.Generic;

namespace DispatcherComms.DispatcherProxy
{
    public class IncomingDispatcherData
    {
        public List<SwitchData> SwitchChangeRequests { get; set; }
        public List<SignalData> SignalChangeRequests { get; set; }
        public List<RadioTextData> RadioMessages { get; set; }
        public TransportData TransportSwitchIndex { get; set; }
        public TransportBlockData TransportBlockData { get; set; }
        public List<int> StopAITrainList { get; set; }
        public List<HoldAITrainData> HoldAITrainList { get; set; }
        public List<RelinquishAITrainData> RelinquishAITrainList { get; set; }
        public List<int> AIRecrewTrainList { get; set; }
    }
}
