using System;
using System.Collections.Generic;
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.MessagesFromZalnedex;
using DispatcherComms.Run8Proxy;

namespace DispatcherComms
{
    /// <summary>
    /// Functions that are expected to be implemented by a Run Eight simulator.
    /// </summary>
    public interface IZalnedex
    {
        /// <summary>
        /// This is signaled when the IZalnedex object gets a message from the Dispatcher
        /// that they have successfully connected to the Zalnedex WCF service via the port.
        /// It is also signaled when the dispatcher service has automatically connected to
        /// a new port when the old connection was lost.
        /// </summary>
        event EventHandler Connected;

        /// <summary>
        /// This is signaled when the connection to the Zalnedex WCF service is lost.
        /// </summary>
        event EventHandler Disconnected;

        /// <summary>
        /// This is signaled when the IZalnedex object gets a message from the Dispatcher
        /// indicating that the permission to attach to the Zalnedex traffic dispatching system
        /// has changed.
        /// </summary>
        event EventHandler<DispatcherPermissionEventArgs> DispatcherPermission;

        /// <summary>
        /// This is signaled when the IZalnedex object gets a list of occupied detector
        /// indices from the dispatcher.
        /// </summary>
        event EventHandler<OccupiedBlocksEventArgs> OccupiedBlocks;

        /// <summary>
        /// This is signaled when the IZalnedex object gets a list of reversed switches
        /// from the dispatcher.
        /// </summary>
        event EventHandler<SwitchEventArgs> ReversedSwitches;

        /// <summary>
        /// This is signaled when the IZalnedex object gets a list of unlocked switches
        /// from the dispatcher.
        /// </summary>
        event EventHandler<SwitchEventArgs> UnlockedSwitches;

        /// <summary>
        /// This is signaled when the IZalnedex object gets a list of switches with interlock
        /// errors from the dispatcher.
        /// </summary>
        event EventHandler<SwitchEventArgs> InterlockErrorSwitches;

        /// <summary>
        /// This is signaled when the IZalnedex object gets a list of switches that are
        /// lined to their inside route due to ground throw bars.
        /// </summary>
        event EventHandler<SwitchEventArgs> OccupiedSwitches;

        /// <summary>
        /// This is signaled when the IZalnedex object gets a list of signal indications
        /// from the dispatcher.
        /// </summary>
        event EventHandler<SignalEventArgs> Signals;

        /// <summary>
        /// This is signaled when the IZalnedex object gets a list of train data
        /// from the dispatcher.
        /// </summary>
        event EventHandler<TrainDataEventArgs> TrainData;

        /// <summary>
        /// This is signaled when the IZalnedex object gets a text message addressed to the
        /// engineer.
        /// </summary>
        event EventHandler<RadioTextEventArgs> RadioTextEvent;

        /// <summary>
        /// This is signaled when the IZalnedex object gets a DTMF, or voice command processed
        /// in the network.
        /// </summary>
        event EventHandler<DTMFEventArgs> DTMFEvent;

        /// <summary>
        /// This is signaled when the IZalnedex object gets a message about sim time.
        /// </summary>
        event EventHandler<SimulationStateEventArgs> SimulationState;

        /// <summary>
        /// This would set the IP address or URL that the Dispatcher desktop software
        /// will use to find the Run 8 traffic dispatching system.  This is useful for
        /// mixed mode testing to a live server or testing against a Simulation server.
        /// </summary>
        /// <param name="pInitialIPAddress"></param>
        /// <param name="pInitialPort"></param>
        void Start(string pInitialIPAddress, int pInitialPort);

        /// <summary>
        /// This allows the IP address or URL to be changed after the process has started.
        /// </summary>
        /// <param name="pIPAddress"></param>
        void SetRun8IPAddress(string pIPAddress);

        /// <summary>
        /// This allows the port to be changed after the process has started.
        /// </summary>
        /// <param name="pPort"></param>
        void SetRun8Port(int pPort);

        /// <summary>
        /// This is the call that a dispatcher would use to send a switch request to
        /// Run 8.
        /// </summary>
        /// <param name="pRoute"></param>
        /// <param name="pSwitchID"></param>
        /// <param name="pSwitchState"></param>
        /// <returns></returns>
        bool ThrowSwitch(int pRoute, int pSwitchID, ESwitchState pSwitchState);

        /// <summary>
        /// This is the signal change request that is sent from the dispatcher to Run 8.
        /// </summary>
        /// <param name="pRoute"></param>
        /// <param name="pSignalID"></param>
        /// <param name="pSignalIndication"></param>
        /// <returns></returns>
        bool ChangeSignal(int pRoute, int pSignalID, ESignalIndication pSignalIndication);

        /// <summary>
        /// This is the text message that is sent from the dispatcher to the engineer.
        /// </summary>
        /// <param name="pChannel"></param>
        /// <param name="pText"></param>
        /// <returns></returns>
        bool SendRadioText(int pChannel, string pText);

        /// <summary>
        /// This sends the transport player command from the dispatching software to Run 8.
        /// The pSwitchID is treated like it was a train id.
        /// </summary>
        /// <param name="pRoute"></param>
        /// <param name="pSwitchID"></param>
        /// <returns></returns>
        bool TransportPlayer(int pRoute, int pSwitchID);

        /// <summary>
        /// This sends the block detector index where the player should be teleported to.
        /// </summary>
        /// <param name="pRoute"></param>
        /// <param name="pBlockDetectorID"></param>
        /// <returns></returns>
        bool TransportPlayerToBlock(int pRoute, int pBlockDetectorID);

        bool OccupiedBlocksForTheSim(int pRoute, List<int> pOccupiedDetectorIndices);
        bool StopAITrain(int pTrainID);
        bool HoldAITrain(int pTrainID, bool pHold);
        bool AIRecrewTrain(int pTrainID);
        /// <summary>
        /// If the train requires crew, this does nothing.
        /// If the train is not at the end of the world, this does nothing.
        /// Otherwise, the dispatcher is relinquishing control, and the train should despawn.
        /// </summary>
        /// <param name="pTrainID"></param>
        /// <param name="pRelinquishWhenStopped"></param>
        /// <returns></returns>
        bool RelinquishAITrain(int pTrainID, bool pRelinquishWhenStopped);
    }
}
