/*
 * Data contract for one radio text: channel and text; RadioTextToZalnedexCommand builds one.
 */
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromZalnedex
{
    [DataContract]
    public class RadioTextMessage
    {
        [DataMember]
        public int Channel { get; set; }
        [DataMember]
        public string Text { get; set; }
    }
}
