using System;
using System.Collections.Generic;
using DispatcherComms.DispatcherProxy;
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.MessagesFromZalnedex;

namespace DispatcherComms
{
    /// <summary>
    /// Functions that are expected to be implemented by an Dispatcher software.
    /// </summary>
    public interface IExternalDispatcher
    {
        void SetPort(int pPort);
        void ChangeDispatchPermission(EDispatcherPermission pPermission, bool pAIPermission);
        void SendOccupiedBlocks(int pRoute, List<int> pOccupiedDetectorIndices, List<int> pOpenManualSwitchDetectorIndices);
        void SendReversedSwitches(int pRoute, List<int> pReversedSwitches);
        void SendUnlockedSwitches(int pRoute, List<int> pUnlockedSwitches);
        /// <summary>
        /// This sends a list of switches that are reversed with an interlock error.
        /// </summary>
        /// <param name="pRoute"></param>
        /// <param name="pInterlockErrorSwitches"></param>
        void SendInterlockErrorSwitches(int pRoute, List<int> pInterlockErrorSwitches);
        /// <summary>
        /// This sends the switches that have the ground throw bar lined to their 
        /// alternate route.
        /// </summary>
        /// <param name="pRoute"></param>
        /// <param name="pOccupiedSwitches"></param>
        void SendOccupiedSwitches(int pRoute, List<int> pOccupiedSwitches);
        void SendSignals(int pRoute, List<ESignalIndication> pSignals);
        void SendTrainData(int pTrainNetworkID, string pRailroadInitials, string pTrainSymbol, int pLocoNumber, int pTrainLengthFeet, int pAxleCount, float pHpPerTon, int pTrainWeightTons, int pBlockID, string pEngineerName, EEngineerType pType, float pTrainSpeedMph, int pTrainSpeedLimitMph, bool pHoldingForDispatcher, bool pRelinquishWhenStopped);
        void SendRadioText(int pChannel, string pMessage);
        void SendDTMF(int pChannel, string pToneChars, string pTowerDescription, EDTMFType pDTMFType);
        void SendSimulationState(DateTime pSimulationTime, bool pIsClient);

        DispatcherComms.DispatcherProxy.IncomingDispatcherData GetIncomingDispatcherData();
    }
}
