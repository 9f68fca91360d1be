/*
 * Data contract describing one train: its ID, railroad initials, symbol and loco number; its
 * length, axle count, power and weight; a block ID; who drives it and of what type; its speed
 * against its limit; and two flags on holding and relinquishing. Units are the ones in the names:
 * feet, tons and mph. ElvaTro forwards these fields to TMCAD in this same order, so that order is
 * part of the TMCAD format.
 */
using System.Runtime.Serialization;

namespace DispatcherComms.MessagesFromZalnedex
{
    [DataContract]
    public class TrainData
    {
        [DataMember]
        public int TrainID { get; set; }
        [DataMember]
        public string RailroadInitials { get; set; }
        [DataMember]
        public string TrainSymbol { get; set; }
        [DataMember]
        public int LocoNumber { get; set; }
        [DataMember]
        public int TrainLengthFeet { get; set; }
        [DataMember]
        public int AxleCount { get; set; }
        [DataMember]
        public float HpPerTon { get; set; }
        [DataMember]
        public int TrainWeightTons { get; set; }
        [DataMember]
        public int BlockID { get; set; }
        [DataMember]
        public string EngineerName { get; set; }
        [DataMember]
        public EEngineerType EngineerType { get; set; }
        [DataMember]
        public float TrainSpeedMph { get; set; }
        [DataMember]
        public int TrainSpeedLimitMPH { get; set; }
        [DataMember]
        public bool HoldingForDispatcher { get; set; }
        [DataMember]
        public bool RelinquishWhenStopped { get; set; }
    }
}
