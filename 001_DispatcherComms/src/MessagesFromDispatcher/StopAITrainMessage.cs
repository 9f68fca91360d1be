/*
 * Data contract for a StopAITrain request naming one train ID.
 */
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromDispatcher
{
    [DataContract]
    public class StopAITrainMessage
    {
        [DataMember]
        public int TrainID { get; set; }
    }
}
