/*
 * Keeps one duplex WCF net.tcp connection to Run 8 alive and carries traffic both ways for the
 * dispatcher client. A background thread started by Start opens the channel and then pings it
 * every five seconds while holding mSemaphore. When a ping or an open fails it calls Close, which
 * nulls mZalnedex so the next pass opens the channel again. Outbound calls such as ThrowSwitch only
 * check that mZalnedex is set, then place a command object holding the current channel on
 * CommandQueue. Inbound calls from Run 8 land on this same object, which is the duplex callback,
 * and are raised again as .NET events.
 */
namespace DispatcherComms.Run8Proxy
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ServiceModel;
    using System.Text;
    using System.Threading;
    using DispatcherComms.Commands;
    using DispatcherComms.DispatcherProxy;
    using DispatcherComms.MessagesFromDispatcher;
    using DispatcherComms.MessagesFromZalnedex;
    using log4net;

    /// <summary>
    /// This class is used by the dispatcher client to connect to a running instance of Run 8
    /// </summary>
    public class Run8Proxy : IWCFDispatcher, IZalnedex, ISendMessageCallback
    {
        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Instance of this singleton class
        /// </summary>
        private static Run8Proxy mInstance = null;

        /// <summary>
        /// Syncronization object for the singleton instance
        /// </summary>
        private static Object mSingletonSemaphore = new Object();

        /// <summary>
        /// Object used for thread synchronization
        /// </summary>
        private object mSemaphore = new object();

        /// <summary>
        /// Gets the last dispatcher permission sent by the server
        /// </summary>
        public EDispatcherPermission LastDispatcherPermission { get; private set; }

        /// <summary>
        /// WCF interface to the dispatcher
        /// </summary>
        private IWCFZalnedex mZalnedex = null;

        /// <summary>
        /// The IP address of Run 8 
        /// </summary>
        private string mRun8IPAddress = "localhost";

        /// <summary>
        /// Port number of the external dispatcher WCF
        /// </summary>
        private int mRun8Port = DispatcherProxyFactory.DefaultExternalDispatcherPort;

        /// <summary>
        /// Channel factory used by the proxy
        /// </summary>
        private DuplexChannelFactory<IWCFZalnedex> mChannelFactory;

        /// <summary>
        /// Queue for outbound commands
        /// </summary>
        private CommandQueue mCommandQueue = null;

        /// <summary>
        /// Set by Stop to end the monitoring loop
        /// </summary>
        private volatile bool mStopped = false;

        /// <summary>
        /// Initializes a new instance of the Run8Proxy class 
        /// </summary>
        private Run8Proxy()
        {
            // Every instance owns its own queue and starts it here, so commands can be queued
            // before Start is called and before any connection exists.
            this.mCommandQueue = new CommandQueue();
            this.mCommandQueue.Start();
        }

        /// <summary>
        /// Gets the singleton instance of the dispatcher proxy class
        /// </summary>
        public static Run8Proxy Instance
        {
            // Double-checked locking means the lock is only taken while no instance exists yet.
            // Later reads return the stored reference without locking.
            get
            {
                if (mInstance == null)
                {
                    lock (mSingletonSemaphore)
                    {
                        // The second check is needed because two threads can both see null at the
                        // first check. Only the first thread to enter the lock creates the proxy,
                        // and the other then finds it set.
                        if (mInstance == null)
                        {
                            mInstance = new Run8Proxy();
                        }
                    }
                }
                return mInstance;
            }
        }

        /// <summary>
        /// Gets a new instance of a dispatcher proxy
        /// </summary>
        /// <returns>IZalnedex</returns>
        public static IZalnedex GetNewInstance()
        {
            // Unlike Instance, this returns a separate proxy each time, with its own CommandQueue,
            // channel and events. It shares no state with the singleton.
            return new Run8Proxy();
        }        

        /// <summary>
        /// Sets the IP address of the Train Sim instance we want to connect to.
        /// </summary>
        /// <param name="pIPAddress">IP address of Train Sim instance</param>
        public void SetRun8IPAddress(string pIPAddress)
        {
            // The new address is not applied here. It is queued as a command that carries this
            // proxy, and DoSetRun8IPAddress holds the logic that applies it.
            this.mCommandQueue.AddCommand(new SetRun8IPAddressCommand() { Run8Proxy = this, IPAddress = pIPAddress });
        }

        /// <summary>
        /// Sets the port number of the running instance of Run 8
        /// </summary>
        /// <param name="pPort">Port number of Run 8</param>
        public void SetRun8Port(int pPort)
        {
            // Works like SetRun8IPAddress: the port change is queued rather than written to
            // mRun8Port directly.
            this.mCommandQueue.AddCommand(new SetRun8PortCommand() { Run8Proxy = this, Port = pPort });
        }

        /// <summary>
        /// Sets the IP address of the Train Sim instance we want to connect to.
        /// </summary>
        /// <param name="pIPAddress">IP address of Train Sim instance</param>
        internal void DoSetRun8IPAddress(string pIPAddress)
        {
            // Setting the same address again does nothing, so repeated calls never drop a working
            // connection.
            if (this.mRun8IPAddress != pIPAddress)
            {
                this.mRun8IPAddress = pIPAddress;
                // Close nulls mZalnedex, so the monitor loop's next pass, within about five seconds,
                // builds a new endpoint from the updated address.
                this.Close();
                // We will reopen the connection on next monitoring 
            }
        }

        /// <summary>
        /// Sets the port number of the running instance of Run 8
        /// </summary>
        /// <param name="pPort">Port number of Run 8</param>
        internal void DoSetRun8Port(int pPort)
        {
            if (this.mRun8Port != pPort)
            {
                this.mRun8Port = pPort;
                this.Close();
                // We will reopen the connection on next monitoring 
            }
        }

        /// <summary>
        /// Starts the monitoring thread with default values
        /// </summary>
        /// <param name="pInitialIPAddress">Initial IP Address</param>
        /// <param name="pInitialPort">Initial port number</param>
        public void Start(string pInitialIPAddress, int pInitialPort)
        {            
            // These fields are written directly, with no lock and no Close. They only affect the
            // endpoint built by the next OpenConnection call.
            this.mRun8IPAddress = pInitialIPAddress;           
            this.mRun8Port = pInitialPort;

            // Start the monitoring thread
            Thread monitorThread = new Thread(new ThreadStart(this.CheckConnection));
            // As a background thread it does not keep the process alive once the foreground
            // threads end. It starts connecting right away rather than after the first five-second
            // wait.
            monitorThread.IsBackground = true;
            monitorThread.Start();            
        }        

        /// <summary>
        /// Stops the proxy instance
        /// </summary>
        public void Stop()
        {
            this.mStopped = true;
            this.Close();
        }

        /// <summary>
        /// This method opens the connection to the dispatcher in Run 8. It also monitors the connection
        /// and reopens it when it is closed server-side.
        /// </summary>
        private void CheckConnection()
        {
            while (true)
            {
                // Holding mSemaphore keeps an open, ping or close on this thread from interleaving
                // with Close calls made from other threads, such as MessageFailed.
                lock (this.mSemaphore)
                {
                    if (this.mStopped)
                        return;

                    // OpenConnection takes mSemaphore again. That is allowed because a C# lock is
                    // re-entrant on the thread that already holds it.
                    if (this.mZalnedex == null)
                    {
                        // Open if not open
                        this.OpenConnection();
                    }

                    // This check runs again after OpenConnection. A failed open leaves mZalnedex null,
                    // and there is nothing to ping then.
                    if (this.mZalnedex != null)
                    {
                        // A ping straight after a successful open is an extra round trip. It is
                        // harmless, and the same check then serves live connections on later
                        // passes.
                        try
                        {
                            // This is lightweight...
                            this.mZalnedex.Ping();
                        }
                        catch (ObjectDisposedException)
                        {                            
                            // The channel was already torn down. Close resets the fields so the
                            // next pass creates a new factory.
                            this.Close();                            
                        }
                        catch (EndpointNotFoundException)
                        {
                            // EndpointNotFoundException derives from CommunicationException, so
                            // its catch has to come before the more general one. Both lead to the
                            // same Close.
                            this.Close();
                        }
                        catch (CommunicationException)
                        {
                            // Covers faulted channels. In every case the result is
                            // mZalnedex == null, so the next pass reconnects.
                            this.Close();                            
                        }
                        catch (TimeoutException)
                        {
                            // A ping that outlasts the send timeout is not a CommunicationException.
                            this.Close();
                        }
                        catch (IOException)
                        {
                            // Under Mono a ping on a channel whose other end has closed throws
                            // this instead of a CommunicationException.
                            this.Close();
                        }
                    }
                }

                // Check the connection every 5 seconds
                Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// This method opens the proxy connection to the dispatcher in Train Sim
        /// </summary>
        private void OpenConnection()
        {
            // Re-entrant when called from CheckConnection. The lock makes the factory and channel
            // fields change together as one step.
            lock (this.mSemaphore)
            {
                try
                {
                    NetTcpBinding binding = new NetTcpBinding();
                    // The binding settings here have to match the binding Run 8 hosts on, or
                    // opening the channel or sending messages fails.
                    binding.MaxConnections = 1;
                    // 104857600 is 100 × 1024 × 1024 bytes. It raises WCF's default limit of
                    // 65536, which the large status messages from Run 8 could exceed.
                    binding.MaxReceivedMessageSize = 104857600;   //We will allow up to 100MB messages
                    // With WCF's default buffered transfer mode, MaxBufferSize must equal
                    // MaxReceivedMessageSize, so both use the same value.
                    binding.MaxBufferSize = 104857600;
                    // No transport security is negotiated, so the Run 8 side must also use
                    // SecurityMode.None for the handshake to succeed.
                    binding.Security.Mode = SecurityMode.None;
                    // Each of these caps a blocking channel operation at 30 seconds. A ping to an
                    // unreachable host can therefore hold mSemaphore that long.
                    binding.OpenTimeout = TimeSpan.FromSeconds(30);
                    binding.CloseTimeout = TimeSpan.FromSeconds(30);
                    binding.SendTimeout = TimeSpan.FromSeconds(30);
                    binding.ReceiveTimeout = TimeSpan.FromSeconds(30);

                    this.mChannelFactory = new DuplexChannelFactory<IWCFZalnedex>(this, binding, new EndpointAddress("net.tcp://" + this.mRun8IPAddress + ":" + this.mRun8Port + "/Zalnedex"));

                    // Create the channel to async one way call back the client
                    this.mZalnedex = this.mChannelFactory.CreateChannel();

                    // A quick ping to ensure we actually have a connection
                    this.mZalnedex.Ping();

                    // This is reached only if the Ping above returned. CreateChannel alone does
                    // not touch the network, so the ping is the first real proof of a connection.
                    log.Info("Connected to Run 8");

                    // Connected handlers run on the monitor thread while mSemaphore is held. An
                    // exception from a handler falls into the catch below and closes the
                    // connection again.
                    if (this.Connected != null)
                        this.Connected(this, new EventArgs());

                    // This is sent after Connected has been raised. If it throws, the connection
                    // is closed and Disconnected follows right after Connected.
                    this.mZalnedex.DispatcherConnected();                    
                }
                catch (Exception)
                {
                    // Connection unsuccessful
                    this.Close();                    
                }
            }
        }

        /// <summary>
        /// This method closes the proxy connection to the dispatcher in Train Sim
        /// </summary>
        private void Close()
        {
            // May be called from the monitor thread, from OpenConnection's catch, from the Do
            // setters, or from WCF callback threads through MessageFailed. The lock serialises all
            // of these.
            lock (this.mSemaphore)
            {
                try
                {
                    // The factory is null when no open succeeded or the connection was already
                    // closed. In that case only the finally block's reset runs.
                    if (this.mChannelFactory != null)
                    {
                        // Closing a faulted factory can throw. The catch below ignores it because
                        // the fields are reset either way.
                        this.mChannelFactory.Close();
                    }
                }
                catch
                {
                    // Unclean channel close, but do nothing in terms of what we are doing here                    
                }
                finally
                {
                    // Clearing both fields in finally is what CheckConnection relies on: mZalnedex ==
                    // null is its only signal to reconnect.
                    this.mChannelFactory = null;
                    this.mZalnedex = null;
                    // Raised on every call, even when no connection was open. While Run 8 is
                    // unreachable, each failed open raises Disconnected about every five seconds.
                    if (this.Disconnected != null)
                        this.Disconnected(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Method called by the dispatcher window to throw or close a switch in Run 8
        /// </summary>
        /// <param name="pRoute">Route index</param>
        /// <param name="pSwitchID">Switch to throw</param>
        /// <param name="pSwitchState">State to set the switch to</param>
        /// <returns>True if the command is successful</returns>
        public bool ThrowSwitch(int pRoute, int pSwitchID, ESwitchState pSwitchState)
        {
            // mZalnedex is read without mSemaphore, so this only reflects the connection state at the
            // moment of the call.
            if (this.mZalnedex == null)
                return false;
            // The channel in use now is stored in the command. Callback is set to this proxy as
            // its ISendMessageCallback, whose MessageFailed closes the connection.
            this.mCommandQueue.AddCommand(new ThrowSwitchCommand()
                {
                    Callback = this,
                    Zalnedex = this.mZalnedex,
                    SwitchID = pSwitchID,
                    SwitchState = pSwitchState,
                    Route = pRoute
                });
            // True means only that the command was queued. The switch outcome arrives later
            // through the ReversedSwitches and related events.
            return true;
        }        

        /// <summary>
        /// Method to change a signal aspect to the specificied indication
        /// </summary>
        /// <param name="pRoute">The index of the route</param>
        /// <param name="pSignalID">ID of the signal to change. Run 8 refers to this as the S# in the track database file</param>
        /// <param name="pSignalIndication">Indication to set the signal to</param>
        /// <returns>True if the call is successful</returns>
        public bool ChangeSignal(int pRoute, int pSignalID, ESignalIndication pSignalIndication)
        {
            // Same pattern as ThrowSwitch: false only when no channel is open at the moment of the
            // call.
            if (this.mZalnedex == null)
                return false;
            this.mCommandQueue.AddCommand(new ChangeSignalCommand() 
            {
                Callback = this,
                Zalnedex = this.mZalnedex,
                SignalID = pSignalID,
                SignalIndication = pSignalIndication,
                Route = pRoute
            });
            // The new aspect comes back from Run 8 through the Signals event, not through this
            // return value.
            return true;
        }

        /// <summary>
        /// Method to transmit Radio text from the dispatcher to the player
        /// </summary>
        /// <param name="pChannel">Channel number that you want to broadcast on</param>
        /// <param name="pText">Text you want broadcasted</param>
        /// <returns>True if the call is successful</returns>
        public bool SendRadioText(int pChannel, string pText)
        {
            // Same null check, so radio text sent while disconnected is dropped and the caller
            // gets false.
            if (this.mZalnedex == null)
                return false;
            // The channel number and text go into the command unchanged. No length or range check
            // happens on this side.
            this.mCommandQueue.AddCommand(new RadioTextToZalnedexCommand() 
            {
                Callback = this, 
                Zalnedex = this.mZalnedex, 
                Channel = pChannel, 
                Text = pText          
            });
            return true;
        }

        /// <summary>
        /// Transports the lead locomotive of the active train to a Dispatcher control
        /// </summary>
        /// <param name="pRoute">Route we are on</param>
        /// <param name="pSwitchIndex">Switch index item we are going to</param>
        /// <returns>True if the command is successful</returns>
        public bool TransportPlayer(int pRoute, int pSwitchIndex)
        {
            // Same null check and queuing as the other commands. The target is a switch index
            // within the given route.
            if (this.mZalnedex == null)
                return false;
            this.mCommandQueue.AddCommand(new TransportPlayerCommand()
            {
                Callback = this,
                Zalnedex = this.mZalnedex,
                SwitchIndex = pSwitchIndex,
                Route = pRoute
            });
            return true;
        }

        /// <summary>
        /// Transports the lead locomotive of the active train to a Dispatcher control where the 
        /// dispatcher control is a block sensor detector
        /// </summary>
        /// <param name="pRoute">Route we are on</param>
        /// <param name="pBlockDetectorID">Block detector ID we are going to</param>
        /// <returns>True if the command is successful</returns>
        public bool TransportPlayerToBlock(int pRoute, int pBlockDetectorID)
        {
            if (this.mZalnedex == null)
                return false;
            // Identical to TransportPlayer except that the target is a block detector ID.
            this.mCommandQueue.AddCommand(new TransportPlayerToBlockCommand()
            {
                Callback = this,
                Zalnedex = this.mZalnedex,
                BlockDetectorID = pBlockDetectorID,
                Route = pRoute
            });
            return true;
        }

        /// <summary>
        /// Special method used for the AI simulation to set the occupied blocks for the sim
        /// </summary>
        /// <param name="pRoute">Route index</param>
        /// <param name="pOccupiedDetectorIndices">Set of occupied blocks for the simulation</param>
        /// <returns>True if the command is successful</returns>
        public bool OccupiedBlocksForTheSim(int pRoute, List<int> pOccupiedDetectorIndices)
        {
            if (this.mZalnedex == null)
                return false;
            // The list reference is stored, not copied. Changes the caller makes before the queue
            // sends the command can affect what is sent.
            this.mCommandQueue.AddCommand(new OccupiedBlocksForTheSimCommand()
            {
                Callback = this,
                Zalnedex = this.mZalnedex,
                OccupiedDetectorIndices = pOccupiedDetectorIndices,
                Route = pRoute
            });
            return true;
        }

        /// <summary>
        /// Method to stop an AI train
        /// </summary>
        /// <param name="pTrainID">The train ID of the AI train to stop</param>
        /// <returns>True if the command is successful</returns>
        public bool StopAITrain(int pTrainID)
        {
            if (this.mZalnedex == null)
                return false;
            // This command and the three AI-train commands after it all follow the same pattern:
            // null check, queue with the current channel, return true.
            this.mCommandQueue.AddCommand(new StopAITrainCommand()
            {
                Callback = this,
                Zalnedex = this.mZalnedex,
                TrainID = pTrainID
            });
            return true;
        }

        /// <summary>
        /// Method to hold or resume an AI train
        /// </summary>
        /// <param name="pTrainID">The train ID if the AI train to hold or resume</param>
        /// <param name="pHold">True to hold the AI train, and false to resume movement it</param>
        /// <returns>True if the command is successful</returns>
        public bool HoldAITrain(int pTrainID, bool pHold)
        {
            if (this.mZalnedex == null)
                return false;
            this.mCommandQueue.AddCommand(new HoldAITrainCommand()
            {
                Callback = this,
                Zalnedex = this.mZalnedex,
                TrainID = pTrainID,
                Hold = pHold
            });
            return true;
        }
        
        /// <summary>
        /// Method to relinquish control of an AI trains
        /// </summary>
        /// <param name="pTrainID">Train ID of the AI train to relinquish control on</param>
        /// <param name="pRelinquishWhenStopped">True if we want to relinquish control when the train is stopped, false 
        /// means we want to relinquish once the train reaches its destination</param>
        /// <returns>True if the command is successful</returns>
        public bool RelinquishAITrain(int pTrainID, bool pRelinquishWhenStopped)
        {
            if (this.mZalnedex == null)
                return false;
            // The flag selects when control is released: true releases it once the train is
            // stopped, false once it reaches its destination.
            this.mCommandQueue.AddCommand(new RelinquishAITrainCommand()
            {
                Callback = this,
                Zalnedex = this.mZalnedex,
                TrainID = pTrainID,
                RelinquishAITrainWhenStopped = pRelinquishWhenStopped
            });
            return true;
        }

        /// <summary>
        /// Method to reset an AI train to a given activity
        /// </summary>
        /// <param name="pTrainID">Train ID of the AI train to recrew to a given activity</param>
        /// <returns>True if the command is successful</returns>
        public bool AIRecrewTrain(int pTrainID)
        {
            if (this.mZalnedex == null)
                return false;
            this.mCommandQueue.AddCommand(new AIRecrewTrainCommand()
            {
                Callback = this,
                Zalnedex = this.mZalnedex,
                TrainID = pTrainID                
            });
            return true;
        }

        /// <summary>
        /// Event notifying that we are successfully connected to the server
        /// </summary>
        public event EventHandler Connected;

        /// <summary>
        /// Event notifying that we are no longer connected to the server
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// Event notifying of dispatcher permission from Run 8
        /// </summary>
        public event EventHandler<DispatcherPermissionEventArgs> DispatcherPermission;

        /// <summary>
        /// Event containing occupied blocks
        /// </summary>
        public event EventHandler<OccupiedBlocksEventArgs> OccupiedBlocks;

        /// <summary>
        /// Event containing reversed switches
        /// </summary>
        public event EventHandler<SwitchEventArgs> ReversedSwitches;

        /// <summary>
        /// Event containing unlocked switches
        /// </summary>
        public event EventHandler<SwitchEventArgs> UnlockedSwitches;

        /// <summary>
        /// Event containing interlock error switches
        /// </summary>
        public event EventHandler<SwitchEventArgs> InterlockErrorSwitches;

        /// <summary>
        /// Event containing occupied switches
        /// </summary>
        public event EventHandler<SwitchEventArgs> OccupiedSwitches;

        /// <summary>
        /// Event containing a set of signals and their appearances
        /// </summary>
        public event EventHandler<SignalEventArgs> Signals;

        /// <summary>
        /// Event containing details of the player train
        /// </summary>
        public event EventHandler<TrainDataEventArgs> TrainData;

        /// <summary>
        /// Event containing radio text that was transmitted on a channel
        /// </summary>
        public event EventHandler<RadioTextEventArgs> RadioTextEvent;

        /// <summary>
        /// Event containing a DTMF message
        /// </summary>
        public event EventHandler<DTMFEventArgs> DTMFEvent;

        /// <summary>
        ///  Event containing meta information about the simulation state
        /// </summary>
        public event EventHandler<SimulationStateEventArgs> SimulationState;

        /// <summary>
        /// Received when a failure is detected in an async communication from the proxy side.
        /// </summary>
        public void MessageFailed()
        {
            // Drops the connection without any reconnect here. The monitor thread reopens it
            // within about five seconds.
            this.Close();
        }

        /// <summary>
        /// Receive the latest occupied blocks from the running instance of Train Sim
        /// </summary>
        /// <param name="pMessage">The message containing the occupied blocks</param>
        public void SetOccupiedBlocks(OccupiedBlocksMessage pMessage)
        {
            // This and the similar handlers below run on threads supplied by WCF, not on the
            // monitor thread, and without mSemaphore. With no subscribers the message is
            // discarded.
            if (this.OccupiedBlocks != null)
                this.OccupiedBlocks(this, new OccupiedBlocksEventArgs() { OccupiedBlocks = pMessage.OccupiedBlocks, OpenManualSwitchBlocks = pMessage.OpenManualSwitchBlocks, Route = pMessage.Route });
        }

        /// <summary>
        /// Receive the latest reversed switches from the running instance of Train Sim
        /// </summary>
        /// <param name="pMessage">The message containing the reversed switches</param>
        public void SetReversedSwitches(ReversedSwitchesMessage pMessage)
        {
            // Switch-type messages all map to SwitchEventArgs, so subscribers tell them apart only
            // by which event was raised.
            if (this.ReversedSwitches != null)
                this.ReversedSwitches(this, new SwitchEventArgs() { SwitchIDs = pMessage.ReversedSwitches, Route = pMessage.Route });
        }

        /// <summary>
        /// Gets a CSV list based on a list of integers for debug/testing purposes
        /// </summary>
        /// <param name="pList">List to get CSV list of</param>
        /// <returns></returns>
        private string GetList(List<int> pList)
        {
            // Produces a comma after every value, trailing one included. For example [3, 7] gives
            // "3,7," and an empty list gives "".
            StringBuilder lList = new StringBuilder();
            foreach (int lInt in pList)
            {
                lList.Append(lInt + ",");
            }
            return lList.ToString();
        }

        /// <summary>
        /// Receive the latest unlocked switches from the running instance of Train Sim
        /// </summary>
        /// <param name="pMessage">The message containing the unlocked switches</param>
        public void SetUnlockedSwitches(UnlockedSwitchesMessage pMessage)
        {
            // Like SetReversedSwitches, the ID list and route are copied into the arguments as
            // they are.
            if (this.UnlockedSwitches != null)
                this.UnlockedSwitches(this, new SwitchEventArgs() { SwitchIDs = pMessage.UnlockedSwitches, Route = pMessage.Route });
        }

        /// <summary>
        /// Receive the latest switch interlock messages from the running instance of Train Sim
        /// </summary>
        /// <param name="pMessage">The message containing the switch interlock errors</param>
        public void SetInterlockErrorSwitches(InterlockErrorSwitchesMessage pMessage)
        {
            if (this.InterlockErrorSwitches != null)
                this.InterlockErrorSwitches(this, new SwitchEventArgs() { SwitchIDs = pMessage.InterlockErrorSwitches, Route = pMessage.Route });
        }

        /// <summary>
        /// Receive the latest occupied switches from the running instance of Train Sim
        /// </summary>
        /// <param name="pMessage">The message containing the occupied switches</param>
        public void SetOccupiedSwitches(OccupiedSwitchesMessage pMessage)
        {
            if (this.OccupiedSwitches != null)
                this.OccupiedSwitches(this, new SwitchEventArgs() { SwitchIDs = pMessage.OccupiedSwitches, Route = pMessage.Route });
        }

        /// <summary>
        /// Receive the latest signals from the running instance of Train Sim
        /// </summary>
        /// <param name="pMessage">The message containing the signals</param>
        public void SetSignals(SignalsMessage pMessage)
        {
            // Signals and route are passed through unchanged. Subscribers get the full set Run 8
            // sent, not a diff.
            if (this.Signals != null)
                this.Signals(this, new SignalEventArgs() { Signals = pMessage.Signals, Route = pMessage.Route });
        }

        /// <summary>
        /// Receive the latest train data message
        /// </summary>
        /// <param name="pMessage">The latest train data message from Run 8</param>
        public void UpdateTrainData(TrainDataMessage pMessage)
        {
            // Unlike the block and switch events, this message carries no route, only the train.
            if (this.TrainData != null)
                this.TrainData(this, new TrainDataEventArgs() { Train = pMessage.Train });
        }

        /// <summary>
        /// Receive the latest radio text message
        /// </summary>
        /// <param name="pMessage">The latest radio text message from Run 8</param>
        public void RadioText(RadioTextMessage pMessage)
        {
            // Channel and text are copied as received, for both radio text and DTMF below.
            if (this.RadioTextEvent != null)
                this.RadioTextEvent(this, new RadioTextEventArgs() { Channel = pMessage.Channel, Text = pMessage.Text });
        }

        /// <summary>
        /// Receive the latest DTMF message
        /// </summary>
        /// <param name="pMessage">The latest DTMF message from Run 8</param>
        public void DTMF(DTMFMessage pMessage)
        {
            if (this.DTMFEvent != null)
                this.DTMFEvent(this, new DTMFEventArgs() { Channel = pMessage.Channel, Tone = pMessage.Tone, TowerDescription = pMessage.TowerDescription, DTMFType = pMessage.DTMFType });
        }

        /// <summary>
        /// Receives the latest simulation state message
        /// </summary>
        /// <param name="simulationTimeMessage">The latest simulation state from Run 8</param>
        public void SendSimulationState(SimulationStateMessage simulationTimeMessage)
        {
            // Only SimulationTime and IsClient are copied to the event arguments.
            if (this.SimulationState != null)
                this.SimulationState(this, new SimulationStateEventArgs()
                    {
                        SimulationTime = simulationTimeMessage.SimulationTime,
                        IsClient = simulationTimeMessage.IsClient,
                    });
        }

        /// <summary>
        /// Receive the latest permission update from the running instance of Train Sim
        /// </summary>
        /// <param name="pMessage">The message containing the latest permission</param>
        public void PermissionUpdate(DispatcherPermissionMessage pMessage)
        {
            // Stored before the event is raised, so even with no subscribers the latest permission
            // can be read later from LastDispatcherPermission.
            this.LastDispatcherPermission = pMessage.Permission;

            // AIPermission is passed to subscribers but not stored. Only the main permission is
            // kept in LastDispatcherPermission.
            this.DispatcherPermission?.Invoke(this, new DispatcherPermissionEventArgs() { Permission = pMessage.Permission, AIPermission = pMessage.AIPermission });
        }

        /// <summary>
        /// Method called from Run 8 to check to see if connection is still alive... but for this callback 
        /// no action is needed.
        /// </summary>
        public void Ping()
        {            
        }
    }
}
