/*
 * Data contract for a RelinquishAITrain request; its flag is named RelinquishAITrainWhenStopped
 * here but RelinquishWhenStopped elsewhere.
 */
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromDispatcher
{
    [DataContract]
    public class RelinquishAITrainMessage
    {
        [DataMember]
        public int TrainID { get; set; }
        [DataMember]
        public bool RelinquishAITrainWhenStopped { get; set; }
    }
}
