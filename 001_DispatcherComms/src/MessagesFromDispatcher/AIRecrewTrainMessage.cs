/*
 * Data contract carrying one AIRecrewTrain request: the train's ID.
 */
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromDispatcher
{
    [DataContract]
    public class AIRecrewTrainMessage
    {
        [DataMember]
        public int TrainID { get; set; }
    }
}
