using System.ServiceModel;
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.MessagesFromZalnedex;

namespace DispatcherComms
{
    /// <summary>
    /// The WCF interface for Run 8 commands from a dispatcher.
    /// </summary>
    [ServiceContractAttribute(SessionMode = SessionMode.Required, CallbackContract = typeof(IWCFDispatcher))]
    public interface IWCFZalnedex
    {
        [OperationContractAttribute(IsOneWay = true)]
        void DispatcherConnected();

        [OperationContractAttribute(IsOneWay = true)]
        void ThrowSwitch(DispatcherSwitchMessage pMessage);

        [OperationContractAttribute(IsOneWay = true)]
        void ChangeSignal(DispatcherSignalMessage pMessage);

        [OperationContractAttribute(IsOneWay = true)]
        void RadioText(RadioTextMessage pMessage);

        [OperationContract(IsOneWay = true)]
        void TransportPlayer(TransportPlayerMessage pMessage);

        [OperationContract(IsOneWay = true)]
        void TransportPlayerToBlock(TransportPlayerToBlockMessage pMessage);

        /// <summary>
        /// Sent by the Dispatching app to stop the train.
        /// This indication makes the train perform a depature, just like stopping at a station
        /// or at a signal.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void StopAITrain(StopAITrainMessage pMessage);

        /// <summary>
        /// Sent by the Dispatching app to hold the train at its location until the
        /// indication is removed.
        /// This has no effect on the player's train.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void HoldAITrain(HoldAITrainMessage pMessage);

        /// <summary>
        /// This message is sent by the dispatcher application to recrew the train.
        /// It only has an effect on trains willing and awaiting recrewing.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AIRecrewTrain(AIRecrewTrainMessage pMessage);

        /// <summary>
        /// If the train requires crew, this does nothing.
        /// If the train is not at the end of the world, this does nothing.
        /// Otherwise, the dispatcher is relinquishing control, and the train should despawn.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RelinquishAITrain(RelinquishAITrainMessage pMessage);

        /// <summary>
        /// This message is sent from the Dispatching app to the simulator.
        /// It is used to indicate manual switch positions to the simulator, in the case
        /// where there is no communications to the switch stand itself.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OccupiedBlocksForTheSim(OccupiedBlocksForTheSimMessage pMessage);

        [OperationContract(IsOneWay = true)]
        void Ping();
    }
}
