/*
 * Data contract for a HoldAITrain request: the train ID and the Hold flag.
 */
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromDispatcher
{
    [DataContract]
    public class HoldAITrainMessage
    {
        [DataMember]
        public int TrainID { get; set; }
        [DataMember]
        public bool Hold { get; set; }
    }
}
