/*
 * Data contract for a permission change: the EDispatcherPermission level and, separately,
 * AIPermission.
 */
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromZalnedex
{
    [DataContract]
    public class DispatcherPermissionMessage
    {
        [DataMember]
        public EDispatcherPermission Permission { get; set; }
        [DataMember]
        public bool AIPermission { get; set; }
    }
}
