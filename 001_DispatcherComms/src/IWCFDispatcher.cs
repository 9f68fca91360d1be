/*
 * Defines the callback contract that IWCFZalnedex names, the operations the simulator side calls
 * on a connected dispatcher; every operation is one-way and all but Ping take a single message
 * object.
 */
using System.ServiceModel;
using DispatcherComms.MessagesFromZalnedex;

namespace DispatcherComms
{
    public interface IWCFDispatcher
    {
        /// <summary>
        /// One-way calls return once the message is sent, with no reply, so a caller sees only
        /// exceptions raised while sending.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void PermissionUpdate(DispatcherPermissionMessage pMessage);


        [OperationContract(IsOneWay = true)]
        void SetOccupiedBlocks(OccupiedBlocksMessage pMessage);
        
        [OperationContract(IsOneWay = true)]
        void SetReversedSwitches(ReversedSwitchesMessage pMessage);

        [OperationContract(IsOneWay = true)]
        void SetUnlockedSwitches(UnlockedSwitchesMessage pMessage);

        [OperationContract(IsOneWay = true)]
        void SetInterlockErrorSwitches(InterlockErrorSwitchesMessage pMessage);

        [OperationContract(IsOneWay = true)]
        void SetOccupiedSwitches(OccupiedSwitchesMessage pMessage);

        [OperationContract(IsOneWay = true)]
        void SetSignals(SignalsMessage pMessage);

        [OperationContract(IsOneWay = true)]
        void UpdateTrainData(TrainDataMessage pMessage);

        [OperationContract(IsOneWay = true)]
        void RadioText(RadioTextMessage pMessage);

        [OperationContract(IsOneWay = true)]
        void DTMF(DTMFMessage pMessage);

        [OperationContract(IsOneWay = true)]
        void SendSimulationState(SimulationStateMessage pMessage);

        /// <summary>
        /// Being one-way, a Ping returns no answer; a failure shows only as an exception from the
        /// send.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Ping();
    }
}
