/*
 * Data contract wrapping one TrainData, so each message carries one train.
 */
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromZalnedex
{
    [DataContract]
    public class TrainDataMessage
    {
        [DataMember]
        public TrainData Train { get; set; }
    }
}
