/*
 * Bridges the simulator and an external dispatcher over WCF: one shared instance hosts the
 * IWCFZalnedex endpoint on net.tcp, captures the dispatcher's callback channel when it connects,
 * and then turns simulator updates into commands on a CommandQueue. Most outgoing sends are gated
 * by the current dispatch permission, and all of them are dropped while no dispatcher is attached.
 * Incoming dispatcher requests are buffered under one lock and handed to the simulator in batches
 * by GetIncomingDispatcherData. Occupied-block reports are kept per route until a cleanup thread
 * clears them after a quiet period. A failed send calls MessageFailed, which closes and reopens
 * the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using DispatcherComms.MessagesFromDispatcher;

using DispatcherComms.MessagesFromZalnedex;
using DispatcherComms.Commands;
using System.Reflection;
using log4net;

namespace DispatcherComms.DispatcherProxy
{
    /// <summary>
    /// InstanceContextMode.Single makes WCF dispatch every client call to the one object passed to
    /// ServiceHost, so the service calls and the simulator-facing methods share the fields below.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class DispatcherProxy : IExternalDispatcher, IWCFZalnedex, ISendMessageCallback
    {
        #region Singleton Implementation
        // Singleton pattern implementation

        // The singleton instance of this class.
        private static DispatcherProxy mInstance;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Lock object to ensure only one singleton is created.
        private static object mSingletonSemaphore = new object();

        // Public static accessor to get our singleton instance.
        public static DispatcherProxy Instance
        {
            // Double-checked locking: the outer test avoids the lock once the instance exists, and
            // the inner test stops two threads that both saw null from each building one.
            get
            {
                if (mInstance == null)
                {
                    lock (mSingletonSemaphore)
                    {
                        if (mInstance == null)
                        {
                            // Construction also starts the command queue, so the first access has
                            // that side effect.
                            mInstance = new DispatcherProxy();
                        }
                    }
                }

                return mInstance;
            }
        }

        #endregion Singleton Implementation

        ///////////////////////////////////////////////////////////////////////

        #region Wcf Initialization

        // WCF host the Dispatcher connects to.
        private ServiceHost mHost;

        /// <summary>
        /// Port of the net.tcp endpoint; the host is first opened only through SetPort, so nothing
        /// listens before SetPort is called.
        /// </summary>
        private int mPort;
        /// <summary>
        /// Callback channel of the connected dispatcher, set in DispatcherConnected and cleared on
        /// every reopen; while it is null, outgoing sends are dropped instead of queued.
        /// </summary>
        private IWCFDispatcher mDispatcher;

        /// <summary>
        /// Starts as Rescinded, so gated sends are dropped and switch and signal requests are
        /// refused until ChangeDispatchPermission sets Granted, or Observer for sends only.
        /// </summary>
        private EDispatcherPermission mDispatchPermission = EDispatcherPermission.Rescinded;
        /// <summary>
        /// Last AI flag passed to ChangeDispatchPermission; it is resent to each dispatcher that
        /// connects.
        /// </summary>
        private bool mAIPermission;

        private CommandQueue mCommandQueue;

        private List<TrainData> mEnemyTrains;
        private List<TrainData> mFreeAgentTrains;

        // Data to communicate to the Simulator
        private Object mIncomingMessageSempahore = new Object();

        /// <summary>
        /// Pending dispatcher requests for the simulator: service calls append to them, and
        /// GetIncomingDispatcherData swaps each non-empty list for a new one, always under
        /// mIncomingMessageSempahore.
        /// </summary>
        private List<SwitchData> mIncomingSwitchMessages = new List<SwitchData>();
        private List<SignalData> mIncomingSignalMessages = new List<SignalData>();
        private List<RadioTextData> mIncomingRadioMessages = new List<RadioTextData>();

        /// <summary>
        /// Only the latest transport request is kept, so a second TransportPlayer call before the
        /// simulator polls overwrites the first.
        /// </summary>
        private TransportData mTransportSwitchIndex;
        private TransportBlockData mTransportBlockData;

        /// <summary>
        /// Latest occupied detector indices per route, each replaced whole on every report; reports
        /// for route 2 and then route 5 leave two entries, and a second route 2 report replaces the
        /// first.
        /// </summary>
        private Dictionary<int, List<int>> mOccupiedBlocksForTheSim = new Dictionary<int, List<int>>();
        /// <summary>
        /// True while a cleanup thread is running, so that only one is started at a time; the
        /// thread resets it as it exits.
        /// </summary>
        private bool mOccupiedBlockCleanupThreadCreated = false;
        /// <summary>
        /// Time of the last occupied-block report, which the cleanup thread compares with the
        /// current time.
        /// </summary>
        private DateTime mOccupiedBlocksForTheSimTime = DateTime.Now;

        /// <summary>
        /// Per-train requests are queued for the simulator with duplicates kept, so two stop
        /// requests for train 7 arrive as [7, 7].
        /// </summary>
        private List<int> mStopAITrainList = new List<int>();
        private List<HoldAITrainData> mHoldAITrainList = new List<HoldAITrainData>();
        private List<RelinquishAITrainData> mRelinquishAITrainList = new List<RelinquishAITrainData>();
        private List<int> mAIRecrewTrainList = new List<int>();

        #region Private Methods

        /// <summary>
        /// Private, so that Instance is the only way to get an object; the queue is started here
        /// before any command can be added.
        /// </summary>
        private DispatcherProxy()
        {
            mEnemyTrains = new List<TrainData>();
            mFreeAgentTrains = new List<TrainData>();

            mCommandQueue = new CommandQueue();
            mCommandQueue.Start();
        }

        /// <summary>
        /// Builds a new ServiceHost on mPort with this object as the single service instance;
        /// mDispatcher is cleared first, so nothing is sent until the newly connected dispatcher
        /// calls DispatcherConnected.
        /// </summary>
        private void OpenConnection()
        {
            try
            {
                mDispatcher = null;
                mHost = new ServiceHost(this);

                NetTcpBinding netTCPBinding = new NetTcpBinding();
                // Allows messages and buffers up to 104857600 bytes, which is 100 × 1024 × 1024,
                // or 100 MiB.
                netTCPBinding.MaxReceivedMessageSize = 104857600;
                netTCPBinding.MaxBufferSize = 104857600;
                // WCF faults a session that receives nothing for one minute, and any incoming
                // call, such as Ping, restarts that clock.
                netTCPBinding.ReceiveTimeout = TimeSpan.FromMinutes(1);

                // turn off security.
                netTCPBinding.Security.Mode = SecurityMode.None;

                // IWCFZalnedex is the only contract exposed, and the address is rebuilt from mPort
                // each time the host reopens.
                mHost.AddServiceEndpoint(typeof(IWCFZalnedex), netTCPBinding, "net.tcp://localhost:" + mPort + "/Zalnedex");
                mHost.Open();
            }
            catch (Exception e)
            {
                // Nothing listens now, so no dispatcher can connect until SetPort succeeds.
                log.Error("Could not open the dispatcher service on port " + mPort, e);
            }
        }

        /// <summary>
        /// Closes any existing host and ignores errors from a faulted one, then always tries to
        /// open a new host.
        /// </summary>
        private void ResetConnection()
        {
            try
            {
                // close the old connection if it's open
                if (mHost != null)
                    mHost.Close();

                mHost = null;
            }
            catch (Exception)
            {
                // do nothing - we don't care if an exception is thrown.
            }
            finally
            {
                // Placed in finally, so the reopen runs even when Close throws.
                OpenConnection();
            }

            return;
        }
        /// <summary>
        /// Closes the current host without reopening it; unlike ResetConnection, exceptions from
        /// Close reach the caller.
        /// </summary>
        public void Close() 
        {
            mHost.Close();
        }
        #endregion Private Methods
        #endregion Wcf Initialization

        ///////////////////////////////////////////////////////////////////////

        #region Zalnedex Methods

        public void SetPort(int pPort)
        {
            // The port is stored before the reset because OpenConnection reads mPort; calling
            // again with a new port moves the endpoint and drops the connected dispatcher.
            mPort = pPort;
            ResetConnection();
        }

        /// <summary>
        /// Records the permission and AI flag and pushes them to a dispatcher that is already
        /// attached; a dispatcher that connects later gets the stored values from
        /// DispatcherConnected.
        /// </summary>
        public void ChangeDispatchPermission(EDispatcherPermission pPermission, bool pAIPermission)
        {
            mDispatchPermission = pPermission;
            mAIPermission = pAIPermission;

            if (mDispatcher != null)
                mCommandQueue.AddCommand(new DispatcherPermissionCommand() { Dispatcher = mDispatcher, Callback = this, Permission = mDispatchPermission, AIPermission = pAIPermission });
        }

        public void SendOccupiedBlocks(int pRoute, List<int> pOccupiedBlocks, List<int> pOpenManualSwitchBlocks)
        {
            // State is shared in both Granted and Observer modes; any other permission, or no
            // connected dispatcher, drops the update without queuing it.
            if ((mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Granted) || (mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Observer))
            {
                // The command captures mDispatcher and the list reference now, so a command queued
                // before a reset still targets the old channel, and changes the caller makes to
                // the list before Execute runs are sent.
                if (mDispatcher != null)
                    mCommandQueue.AddCommand(new OccupiedBlocksCommand() { Dispatcher = mDispatcher, Callback = this, OccupiedBlocks = pOccupiedBlocks, OpenManualSwitchBlocks = pOpenManualSwitchBlocks, Route = pRoute });
            }
        }

        public void SendReversedSwitches(int pRoute, List<int> pReversedSwitches)
        {
            // Uses the same Granted-or-Observer gate and null-dispatcher check as
            // SendOccupiedBlocks.
            if ((mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Granted) || (mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Observer))
            {
                if (mDispatcher != null)
                    mCommandQueue.AddCommand(new ReversedSwitchesCommand() { Dispatcher = mDispatcher, Callback = this, ReversedSwitches = pReversedSwitches, Route = pRoute });
            }
        }

        public void SendUnlockedSwitches(int pRoute, List<int> pUnlockedSwitches)
        {
            if ((mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Granted) || (mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Observer))
            {
                if (mDispatcher != null)
                    mCommandQueue.AddCommand(new UnlockedSwitchesCommand() { Dispatcher = mDispatcher, Callback = this, UnlockedSwitches = pUnlockedSwitches, Route = pRoute });
            }
        }

        public void SendOccupiedSwitches(int pRoute, List<int> pOccupiedSwitches)
        {
            if ((mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Granted) || (mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Observer))
            {
                if (mDispatcher != null)
                    mCommandQueue.AddCommand(new OccupiedSwitchesCommand() { Dispatcher = mDispatcher, Callback = this, OccupiedSwitches = pOccupiedSwitches, Route = pRoute });
            }
        }

        public void SendInterlockErrorSwitches(int pRoute, List<int> pInterlockErrorSwitches)
        {
            if ((mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Granted) || (mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Observer))
            {
                if (mDispatcher != null)
                    mCommandQueue.AddCommand(new InterlockErrorSwitchesCommand() { Dispatcher = mDispatcher, Callback = this, InterlockErrorSwitches = pInterlockErrorSwitches, Route = pRoute });
            }
        }

        public void SendSignals(int pRoute, List<ESignalIndication> pSignals)
        {
            if ((mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Granted) || (mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Observer))
            {
                if (mDispatcher != null)
                    mCommandQueue.AddCommand(new SignalsCommand() { Dispatcher = mDispatcher, Callback = this, Signals = pSignals, Route = pRoute});
            }
        }

        public void SendTrainData(int pTrainNetworkID, string pRailroadInitials, string pTrainSymbol, int pLocoNumber, int pTrainLengthFeet, int pAxleCount, float pHpPerTon, int pTrainWeightTons, int pBlockID, string pEngineerName, EEngineerType pType, float pTrainSpeedMph, int pTrainSpeedLimitMph, bool pHoldingForDispatcher, bool pRelinquishWhenStopped)
        {
            if ((mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Granted) || (mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Observer))
            {
                if (mDispatcher != null)
                {
                    // The flat arguments are gathered into a new TrainData, and pTrainNetworkID
                    // becomes TrainID.
                    TrainData trainData = new TrainData() { AxleCount = pAxleCount, BlockID = pBlockID, EngineerName = pEngineerName, EngineerType = pType, HoldingForDispatcher = pHoldingForDispatcher, HpPerTon = pHpPerTon, LocoNumber = pLocoNumber, RailroadInitials = pRailroadInitials, RelinquishWhenStopped = pRelinquishWhenStopped, TrainID = pTrainNetworkID, TrainLengthFeet = pTrainLengthFeet, TrainSpeedMph = pTrainSpeedMph, TrainSpeedLimitMPH = pTrainSpeedLimitMph, TrainSymbol = pTrainSymbol, TrainWeightTons = pTrainWeightTons };
                    mCommandQueue.AddCommand(new TrainDataCommand() { Dispatcher = mDispatcher, Callback = this, Train = trainData });
                }
            }
        }

        /// <summary>
        /// Radio text skips the permission gate, so it reaches a connected dispatcher even while
        /// permission is Rescinded.
        /// </summary>
        public void SendRadioText(int pChannel, string pMessage)
        {
            if (mDispatcher != null)
                mCommandQueue.AddCommand(new RadioTextCommand() { Dispatcher = mDispatcher, Callback = this, Channel = pChannel, Text = pMessage });
        }

        public void SendDTMF(int pChannel, string pToneChars, string pTowerDescription, EDTMFType pDTMFType)
        {
            if ((mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Granted) || (mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Observer))
            {
                if (mDispatcher != null)
                    mCommandQueue.AddCommand(new DTMFCommand() { Dispatcher = mDispatcher, Callback = this, Channel = pChannel, Tone = pToneChars, TowerDescription = pTowerDescription, DTMFType = pDTMFType });
            }
        }

        public void SendSimulationState(DateTime pSimulationTime, bool pIsClient)
        {
            if ((mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Granted) || (mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Observer))
            {
                if (mDispatcher != null)
                    mCommandQueue.AddCommand(new SimulationStateCommand() { Dispatcher = mDispatcher, Callback = this, SimulationTime = pSimulationTime, IsClient = pIsClient });
            }
        }

        #endregion Zalnedex Methods

        ///////////////////////////////////////////////////////////////////////

        #region Dispatcher Comm Methods

        public IncomingDispatcherData GetIncomingDispatcherData()
        {
            // Each non-empty list is handed to the result and replaced with a new list rather than
            // cleared, so the returned lists are no longer touched by later service calls.
            lock (mIncomingMessageSempahore)
            {
                bool hasData = false;

                IncomingDispatcherData data = new IncomingDispatcherData();
                if (mIncomingSwitchMessages.Count > 0)
                {
                    data.SwitchChangeRequests = mIncomingSwitchMessages;
                    mIncomingSwitchMessages = new List<SwitchData>();
                    hasData = true;
                }

                if (mIncomingSignalMessages.Count > 0)
                {
                    data.SignalChangeRequests = mIncomingSignalMessages;
                    mIncomingSignalMessages = new List<SignalData>();
                    hasData = true;
                }

                if (mIncomingRadioMessages.Count > 0)
                {
                    data.RadioMessages = mIncomingRadioMessages;
                    mIncomingRadioMessages = new List<RadioTextData>();
                    hasData = true;
                }

                // Single-value transport requests are cleared after one read, so each is delivered
                // once.
                if (mTransportSwitchIndex != null)
                {
                    data.TransportSwitchIndex = mTransportSwitchIndex;
                    hasData = true;
                    mTransportSwitchIndex = null;
                }

                if (mTransportBlockData != null)
                {
                    data.TransportBlockData = mTransportBlockData;
                    hasData = true;
                    mTransportBlockData = null;
                }

                if (mStopAITrainList.Count > 0)
                {
                    data.StopAITrainList = mStopAITrainList;
                    mStopAITrainList = new List<int>();
                    hasData = true;
                }

                if (mHoldAITrainList.Count > 0)
                {
                    data.HoldAITrainList = mHoldAITrainList;
                    mHoldAITrainList = new List<HoldAITrainData>();
                    hasData = true;
                }

                if (mRelinquishAITrainList.Count > 0)
                {
                    data.RelinquishAITrainList = mRelinquishAITrainList;
                    mRelinquishAITrainList = new List<RelinquishAITrainData>();
                    hasData = true;
                }

                if (mAIRecrewTrainList.Count > 0)
                {
                    data.AIRecrewTrainList = mAIRecrewTrainList;
                    mAIRecrewTrainList = new List<int>();
                    hasData = true;
                }

                // Callers get null, not an empty object, when every buffer was empty;
                // occupied-block data does not count, because it is read through
                // GetOccupiedBlocksForTheSim.
                if (hasData)
                    return data;
                else
                    return null;
            }
        }

        public Dictionary<int, List<int>> GetOccupiedBlocksForTheSim()
        {
            // Returns a new dictionary, so the caller can enumerate it while service calls update
            // the stored one; the route lists inside are the same stored instances.
            lock (mIncomingMessageSempahore)
            {
                return new Dictionary<int, List<int>>(mOccupiedBlocksForTheSim);
            }
        }

        #endregion Dispatcher Comm Methods

        ///////////////////////////////////////////////////////////////////////
        #region Dispatcher Implementation of IExternalDispatcher
        public void DispatcherConnected()
        {
            // GetCallbackChannel needs the WCF operation context of a duplex service call; the new
            // channel replaces any earlier dispatcher, and the stored permission is queued for it
            // without the permission gate.
            mDispatcher = OperationContext.Current.GetCallbackChannel<IWCFDispatcher>();
            mCommandQueue.AddCommand(new DispatcherPermissionCommand() { Dispatcher = mDispatcher, Callback = this, Permission = mDispatchPermission, AIPermission = mAIPermission });
        }

        public void ThrowSwitch(DispatcherSwitchMessage pSwitch)
        {
            lock (mIncomingMessageSempahore)
            {
                // Switch requests are buffered only under Granted permission; under Observer or
                // Rescinded they are dropped without a reply.
                if (mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Granted)
                    mIncomingSwitchMessages.Add(new SwitchData() { SwitchID = pSwitch.SwitchID, SwitchState = pSwitch.SwitchState, Route = pSwitch.Route});
            }
        }

        public void ChangeSignal(DispatcherSignalMessage pSignal)
        {
            lock (mIncomingMessageSempahore)
            {
                // Signal requests follow the same Granted-only rule as switch requests.
                if (mDispatchPermission == DispatcherComms.MessagesFromZalnedex.EDispatcherPermission.Granted)
                    mIncomingSignalMessages.Add(new SignalData() { SignalID = pSignal.SignalID, SignalIndication = pSignal.SignalIndication, Route = pSignal.Route});
            }
        }

        public void RadioText(RadioTextMessage pMessage)
        {
            lock (mIncomingMessageSempahore)
            {
                // Radio text is buffered whatever the permission is.
                mIncomingRadioMessages.Add(new RadioTextData() { Channel = pMessage.Channel, Text = pMessage.Text });
            }
        }

        public void TransportPlayer(TransportPlayerMessage pMessage)
        {
            lock (mIncomingMessageSempahore)
            {
                // Overwrites any unread transport request, and the message's SwitchIndex is stored
                // as SwitchID.
                mTransportSwitchIndex = new TransportData() { Route = pMessage.Route, SwitchID = pMessage.SwitchIndex };
            }
        }

        public void TransportPlayerToBlock(TransportPlayerToBlockMessage pMessage)
        {
            lock (mIncomingMessageSempahore)
            {
                mTransportBlockData = new TransportBlockData() { Route = pMessage.Route, BlockDetectorID = pMessage.BlockDetectorID };
            }
        }

        public void StopAITrain(StopAITrainMessage pMessage)
        {
            lock (mIncomingMessageSempahore)
            {
                // AI train requests are buffered without any permission check.
                mStopAITrainList.Add(pMessage.TrainID);
            }
        }

        public void HoldAITrain(HoldAITrainMessage pMessage)
        {
            lock (mIncomingMessageSempahore)
            {
                mHoldAITrainList.Add(new HoldAITrainData() { TrainID = pMessage.TrainID, Hold = pMessage.Hold });
            }
        }

        public void RelinquishAITrain(RelinquishAITrainMessage pMessage)
        {
            lock (mIncomingMessageSempahore)
            {
                mRelinquishAITrainList.Add(new RelinquishAITrainData() { TrainID = pMessage.TrainID, RelinquishWhenStopped = pMessage.RelinquishAITrainWhenStopped});
            }
        }

        public void AIRecrewTrain(AIRecrewTrainMessage pMessage)
        {
            lock (mIncomingMessageSempahore)
            {
                mAIRecrewTrainList.Add(pMessage.TrainID);
            }
        }

        public void OccupiedBlocksForTheSim(OccupiedBlocksForTheSimMessage pMessage)
        {
            lock (mIncomingMessageSempahore)
            {
                // Replaces the route's entry and refreshes the timestamp that keeps the cleanup
                // thread from clearing it.
                mOccupiedBlocksForTheSim[pMessage.Route] = pMessage.OccupiedDetectorIndices;
                mOccupiedBlocksForTheSimTime = DateTime.Now;

                // The first report after a quiet period starts the cleanup thread; as a background
                // thread, it does not keep the process alive.
                if (!mOccupiedBlockCleanupThreadCreated)
                {
                    Thread t = new Thread(CleanupOccupiedBlocks);
                    t.IsBackground = true;
                    t.Start();
                    mOccupiedBlockCleanupThreadCreated = true;
                }
            }
        }

        private void CleanupOccupiedBlocks()
        {
            while (true)
            {
                // Checks every 10 seconds against a 15-second limit, so data is cleared between 15
                // and about 25 seconds after the last report; with the thread started at t=0 and
                // the last report at t=0, the check at 10 keeps the data and the check at 20
                // clears it.
                Thread.Sleep(10000);

                lock (mIncomingMessageSempahore)
                {
                    if (DateTime.Now.Subtract(mOccupiedBlocksForTheSimTime).TotalSeconds > 15)
                    {
                        // Clears every route at once and ends the thread; resetting the flag lets
                        // the next report start a new one.
                        mOccupiedBlocksForTheSim.Clear();
                        mOccupiedBlockCleanupThreadCreated = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing; a call that succeeds only shows that the host answers, and it restarts the
        /// binding's receive timeout.
        /// </summary>
        public void Ping()
        {
            return;
        }
        #endregion Dispatcher Implementation of IExternalDispatcher

        ///////////////////////////////////////////////////////////////////////

        #region ISendMessageCallback Implementation

        public void MessageFailed()
        {
            // Every failed send from this proxy ends here; reopening the host clears mDispatcher,
            // so sends stop until the dispatcher reconnects and calls DispatcherConnected.
            ResetConnection();
        }
        #endregion ISendMessageCallback Implementation
    }
}
