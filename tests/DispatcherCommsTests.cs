/*
 * Integration tests of the dispatcher link. Each test connects a Run8Proxy from GetNewInstance to
 * the simulator side that Wcf.Host sets up, over localhost. Connect is the shared setup, and it
 * waits for two permission events: the one on connecting and the one the test asked for. Requests
 * are checked by reading the simulator's batches back through Wcf.Collect. State goes the other
 * way through SendState and is turned into text lines by Record, which are compared with AllState.
 * Most tests stop their proxy in finally, so a failed assert does not leave it connected.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using DispatcherComms.DispatcherProxy;
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.MessagesFromZalnedex;
using DispatcherComms.Run8Proxy;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, so these use Wcf.Sim one at a time.
    /// </summary>
    [Collection("Wcf")]
    public class DispatcherCommsTests
    {
        /// <summary>Starts a new dispatcher side on the simulator's port and has the simulator grant it pPermission.</summary>
        private static Run8Proxy Connect(EDispatcherPermission pPermission)
        {
            Wcf.Host();
            // A new instance rather than the shared Run8Proxy.Instance, so handlers and state from
            // one test do not reach another.
            Run8Proxy proxy = (Run8Proxy)Run8Proxy.GetNewInstance();
            int permissions = 0;
            proxy.DispatcherPermission += (s, e) => permissions++;
            proxy.Start("localhost", Wcf.SimPort);
            // The first permission event comes on connecting, before any change is asked for;
            // waiting for it lets the change below find the proxy connected.
            Assert.True(Wcf.WaitFor(() => permissions == 1));
            Wcf.Sim.ChangeDispatchPermission(pPermission, true);
            // Both the event count and LastDispatcherPermission are awaited, so the returned proxy
            // already reports the requested level.
            Assert.True(Wcf.WaitFor(() => permissions == 2 && proxy.LastDispatcherPermission == pPermission));
            return proxy;
        }

        [Fact]
        public void ConnectsAndReceivesThePermission()
        {
            // Grants Observer with AI true, then disconnects; the fresh proxy below is expected to
            // receive that grant as its first event.
            Connect(EDispatcherPermission.Observer).Stop();

            Run8Proxy proxy = (Run8Proxy)Run8Proxy.GetNewInstance();
            int connected = 0;
            List<DispatcherPermissionEventArgs> permissions = new List<DispatcherPermissionEventArgs>();
            proxy.Connected += (s, e) => connected++;
            // Events arrive off the test thread, so the list is filled under a lock.
            proxy.DispatcherPermission += (s, e) => { lock (permissions) permissions.Add(e); };
            try
            {
                proxy.Start("localhost", Wcf.SimPort);
                Assert.True(Wcf.WaitFor(() => permissions.Count == 1));
                // By the time the first permission is seen, Connected has fired exactly once.
                Assert.Equal(1, connected);
                Assert.Equal(EDispatcherPermission.Observer, permissions[0].Permission);
                Assert.True(permissions[0].AIPermission);
                Assert.Equal(EDispatcherPermission.Observer, proxy.LastDispatcherPermission);

                // Granting with AI false must give a second event with the new level and false,
                // and must update LastDispatcherPermission.
                Wcf.Sim.ChangeDispatchPermission(EDispatcherPermission.Granted, false);
                Assert.True(Wcf.WaitFor(() => permissions.Count == 2));
                Assert.Equal(EDispatcherPermission.Granted, permissions[1].Permission);
                Assert.False(permissions[1].AIPermission);
                Assert.Equal(EDispatcherPermission.Granted, proxy.LastDispatcherPermission);
            }
            finally
            {
                proxy.Stop();
            }
        }

        [Fact]
        public void DispatcherRequestsReachTheSimulator()
        {
            Run8Proxy proxy = Connect(EDispatcherPermission.Granted);
            try
            {
                // With Granted, every request returns true, meaning each was sent.
                Assert.True(proxy.ThrowSwitch(2, 7, ESwitchState.Reversed));
                Assert.True(proxy.ChangeSignal(2, 9, ESignalIndication.Proceed));
                Assert.True(proxy.TransportPlayer(2, 11));
                Assert.True(proxy.TransportPlayerToBlock(2, 13));
                Assert.True(proxy.StopAITrain(21));
                Assert.True(proxy.HoldAITrain(22, true));
                Assert.True(proxy.AIRecrewTrain(23));
                Assert.True(proxy.RelinquishAITrain(24, true));
                Assert.True(proxy.OccupiedBlocksForTheSim(2, new List<int> { 3, 5 }));
                Assert.True(proxy.SendRadioText(4, "Hello"));

                // SendRadioText is sent last, so the batch that has radio messages is expected to
                // hold all the earlier requests too.
                IncomingDispatcherData data = Wcf.Collect(d => d.RadioMessages != null);
                // Each request is turned into text, so one Equal checks every field and the count;
                // enum values compare by name.
                Assert.Equal(new[] { "2 7 Reversed" }, data.SwitchChangeRequests.ConvertAll(x => x.Route + " " + x.SwitchID + " " + x.SwitchState));
                Assert.Equal(new[] { "2 9 Proceed" }, data.SignalChangeRequests.ConvertAll(x => x.Route + " " + x.SignalID + " " + x.SignalIndication));
                Assert.Equal(new[] { "4 Hello" }, data.RadioMessages.ConvertAll(x => x.Channel + " " + x.Text));
                Assert.Equal("2 11", data.TransportSwitchIndex.Route + " " + data.TransportSwitchIndex.SwitchID);
                Assert.Equal("2 13", data.TransportBlockData.Route + " " + data.TransportBlockData.BlockDetectorID);
                Assert.Equal(new[] { 21 }, data.StopAITrainList);
                Assert.Equal(new[] { "22 True" }, data.HoldAITrainList.ConvertAll(x => x.TrainID + " " + x.Hold));
                Assert.Equal(new[] { 23 }, data.AIRecrewTrainList);
                Assert.Equal(new[] { "24 True" }, data.RelinquishAITrainList.ConvertAll(x => x.TrainID + " " + x.RelinquishWhenStopped));
                // Occupied blocks are kept by route on the simulator side rather than in the
                // batch, so route 2 is looked up there.
                Assert.Equal(new[] { 3, 5 }, Wcf.Sim.GetOccupiedBlocksForTheSim()[2]);
            }
            finally
            {
                proxy.Stop();
            }
        }

        /// <summary>Records each state event of pProxy as one line of text.</summary>
        private static List<string> Record(Run8Proxy pProxy)
        {
            List<string> seen = new List<string>();
            // Handlers may run off the test thread, so every add takes a lock on the list.
            Action<string> add = x => { lock (seen) seen.Add(x); };
            pProxy.OccupiedBlocks += (s, e) => add("OccupiedBlocks " + e.Route + " " + string.Join(",", e.OccupiedBlocks) + " " + string.Join(",", e.OpenManualSwitchBlocks));
            pProxy.ReversedSwitches += (s, e) => add("ReversedSwitches " + e.Route + " " + string.Join(",", e.SwitchIDs));
            pProxy.UnlockedSwitches += (s, e) => add("UnlockedSwitches " + e.Route + " " + string.Join(",", e.SwitchIDs));
            pProxy.InterlockErrorSwitches += (s, e) => add("InterlockErrorSwitches " + e.Route + " " + string.Join(",", e.SwitchIDs));
            pProxy.OccupiedSwitches += (s, e) => add("OccupiedSwitches " + e.Route + " " + string.Join(",", e.SwitchIDs));
            pProxy.Signals += (s, e) => add("Signals " + e.Route + " " + string.Join(",", e.Signals));
            pProxy.TrainData += (s, e) => add("TrainData " + e.Train.TrainID + " " + e.Train.RailroadInitials + " " + e.Train.TrainSymbol + " " + e.Train.LocoNumber + " " + e.Train.TrainLengthFeet + " " + e.Train.AxleCount + " " + e.Train.HpPerTon + " " + e.Train.TrainWeightTons + " " + e.Train.BlockID + " " + e.Train.EngineerName + " " + e.Train.EngineerType + " " + e.Train.TrainSpeedMph + " " + e.Train.TrainSpeedLimitMPH + " " + e.Train.HoldingForDispatcher + " " + e.Train.RelinquishWhenStopped);
            pProxy.RadioTextEvent += (s, e) => add("RadioText " + e.Channel + " " + e.Text);
            pProxy.DTMFEvent += (s, e) => add("DTMF " + e.Channel + " " + e.Tone + " " + e.TowerDescription + " " + e.DTMFType);
            // The "s" format gives a sortable date and time with T between them, matching the
            // AllState line.
            pProxy.SimulationState += (s, e) => add("SimulationState " + e.SimulationTime.ToString("s") + " " + e.IsClient);
            // This is the list the handlers keep adding to, so callers can wait on its Count.
            return seen;
        }

        /// <summary>Sends one of each state message from the simulator, radio text last.</summary>
        private static void SendState()
        {
            Wcf.Sim.SendOccupiedBlocks(1, new List<int> { 3, 5 }, new List<int> { 8 });
            Wcf.Sim.SendReversedSwitches(1, new List<int> { 4 });
            Wcf.Sim.SendUnlockedSwitches(1, new List<int> { 6, 7 });
            Wcf.Sim.SendInterlockErrorSwitches(1, new List<int> { 9 });
            Wcf.Sim.SendOccupiedSwitches(1, new List<int> { 10 });
            Wcf.Sim.SendSignals(1, new List<ESignalIndication> { ESignalIndication.Stop, ESignalIndication.Fleet });
            Wcf.Sim.SendTrainData(31, "BNSF", "Q123", 4455, 5200, 280, 2.5f, 9000, 17, "Ann", EEngineerType.AI, 41.5f, 50, true, false);
            Wcf.Sim.SendDTMF(2, "*12", "Tower A", EDTMFType.DispatchTone);
            Wcf.Sim.SendSimulationState(new DateTime(2026, 3, 4, 5, 6, 7), true);
            // Sending this last lets the Rescinded check treat the arrival of the radio text as
            // the end of SendState.
            Wcf.Sim.SendRadioText(5, "Hi");
        }

        /// <summary>
        /// Expected lines in SendState's order; Equal compares order too, so state must arrive in
        /// the order it was sent.
        /// </summary>
        private static readonly string[] AllState =
        {
            "OccupiedBlocks 1 3,5 8", "ReversedSwitches 1 4", "UnlockedSwitches 1 6,7", "InterlockErrorSwitches 1 9", "OccupiedSwitches 1 10",
            "Signals 1 Stop,Fleet", "TrainData 31 BNSF Q123 4455 5200 280 2.5 9000 17 Ann AI 41.5 50 True False",
            "DTMF 2 *12 Tower A DispatchTone", "SimulationState 2026-03-04T05:06:07 True", "RadioText 5 Hi"
        };

        [Fact]
        public void SimulatorStateReachesTheDispatcher()
        {
            Run8Proxy proxy = Connect(EDispatcherPermission.Granted);
            List<string> seen = Record(proxy);
            try
            {
                SendState();
                // Waiting for the count first keeps Equal from comparing a list that is still
                // growing.
                Assert.True(Wcf.WaitFor(() => seen.Count == AllState.Length));
                Assert.Equal(AllState, seen);
            }
            finally
            {
                proxy.Stop();
            }
        }

        [Fact]
        public void PermissionDecidesWhatIsSentAndAccepted()
        {
            Run8Proxy proxy = Connect(EDispatcherPermission.Rescinded);
            List<string> seen = Record(proxy);
            try
            {
                // Rescinded: only the radio text goes to the dispatcher.
                SendState();
                // Radio text is sent last, so once anything has arrived, the earlier state would
                // already be in seen if it had been forwarded.
                Assert.True(Wcf.WaitFor(() => seen.Count > 0));
                Assert.Equal(new[] { "RadioText 5 Hi" }, seen);

                // Observer: state goes out, but switch and signal requests are dropped.
                Wcf.Sim.ChangeDispatchPermission(EDispatcherPermission.Observer, false);
                seen.Clear();
                SendState();
                Assert.True(Wcf.WaitFor(() => seen.Count == AllState.Length));
                // Under Observer the calls still return true: they are sent, and it is the
                // simulator side that drops them, as the batch below shows.
                Assert.True(proxy.ThrowSwitch(1, 2, ESwitchState.Normal));
                Assert.True(proxy.ChangeSignal(1, 3, ESignalIndication.Stop));
                Assert.True(proxy.SendRadioText(1, "Observer"));
                // The radio text was sent after the two requests, so its batch comes after them;
                // null switch and signal lists there show they were dropped, not delayed.
                IncomingDispatcherData data = Wcf.Collect(d => d.RadioMessages != null);
                Assert.Null(data.SwitchChangeRequests);
                Assert.Null(data.SignalChangeRequests);

                // Granted: both go through.
                Wcf.Sim.ChangeDispatchPermission(EDispatcherPermission.Granted, false);
                Assert.True(proxy.ThrowSwitch(1, 2, ESwitchState.Normal));
                Assert.True(proxy.ChangeSignal(1, 3, ESignalIndication.Stop));
                // Here, finding a batch that has both kinds is the whole check.
                Wcf.Collect(d => d.SwitchChangeRequests != null && d.SignalChangeRequests != null);
            }
            finally
            {
                proxy.Stop();
            }
        }

        [Fact]
        public void RequestsFailWithoutAConnectionAndStopDoesNotReconnect()
        {
            // Hosted first so that Start below has something to connect to.
            Wcf.Host();
            Run8Proxy proxy = (Run8Proxy)Run8Proxy.GetNewInstance();
            // Every request, with arbitrary arguments; none should be sent while there is no
            // connection.
            Func<bool>[] requests =
            {
                () => proxy.ThrowSwitch(1, 2, ESwitchState.Normal), () => proxy.ChangeSignal(1, 2, ESignalIndication.Stop),
                () => proxy.SendRadioText(1, "x"), () => proxy.TransportPlayer(1, 2), () => proxy.TransportPlayerToBlock(1, 2),
                () => proxy.OccupiedBlocksForTheSim(1, new List<int>()), () => proxy.StopAITrain(1), () => proxy.HoldAITrain(1, true),
                () => proxy.AIRecrewTrain(1), () => proxy.RelinquishAITrain(1, true)
            };
            Assert.All(requests, r => Assert.False(r()));

            int connected = 0, disconnected = 0;
            proxy.Connected += (s, e) => connected++;
            proxy.Disconnected += (s, e) => disconnected++;
            proxy.Start("localhost", Wcf.SimPort);
            Assert.True(Wcf.WaitFor(() => connected == 1));
            proxy.Stop();
            // Checked at once, without WaitFor: Disconnected must have fired once by the time Stop
            // returns.
            Assert.Equal(1, disconnected);
            Assert.All(requests, r => Assert.False(r()));
            // Connected still at one after six seconds shows that Stop left no reconnect attempt
            // running.
            System.Threading.Thread.Sleep(6000);
            Assert.Equal(1, connected);
        }

        [Fact]
        public void ReconnectsAfterTheSimulatorClosesAndListensAgain()
        {
            Run8Proxy proxy = Connect(EDispatcherPermission.Granted);
            int connected = 0, disconnected = 0;
            proxy.Connected += (s, e) => connected++;
            proxy.Disconnected += (s, e) => disconnected++;
            try
            {
                // Closing the simulator side must raise Disconnected with nothing done on the
                // proxy.
                Wcf.Sim.Close();
                Assert.True(Wcf.WaitFor(() => disconnected > 0));

                // A port that is taken is logged as an error.
                MemoryAppender log = new MemoryAppender();
                BasicConfigurator.Configure(log);
                // Port 0 lets the operating system pick a free port, and the started listener
                // holds it, so SetPort below finds it taken.
                TcpListener taken = new TcpListener(IPAddress.Any, 0);
                taken.Start();
                int port = ((IPEndPoint)taken.LocalEndpoint).Port;
                Wcf.Sim.SetPort(port);
                // Released only after SetPort has tried it and logged the error.
                taken.Stop();
                Assert.Contains(log.GetEvents(), e => e.Level == Level.Error && e.RenderedMessage.Contains(port.ToString()));

                // Back on the usual port, the proxy must reconnect on its own, with no new Start.
                Wcf.Sim.SetPort(Wcf.SimPort);
                Assert.True(Wcf.WaitFor(() => connected == 1));
                Assert.True(proxy.SendRadioText(3, "Back"));
                Assert.Equal("3 Back", Wcf.Collect(d => d.RadioMessages != null).RadioMessages.ConvertAll(x => x.Channel + " " + x.Text)[0]);
            }
            finally
            {
                proxy.Stop();
            }
        }

        [Fact]
        public void ReconnectsWhereTheSimulatorNowListens()
        {
            Run8Proxy proxy = Connect(EDispatcherPermission.Granted);
            int connected = 0;
            proxy.Connected += (s, e) => connected++;
            try
            {
                // The proxy is pointed at Wcf.SimPort as it stands after hosting again, and it
                // must connect there once.
                Wcf.Host();
                proxy.SetRun8Port(Wcf.SimPort);
                Assert.True(Wcf.WaitFor(() => connected == 1));
                proxy.SetRun8IPAddress("127.0.0.1");
                Assert.True(Wcf.WaitFor(() => connected == 2));
                Assert.True(proxy.SendRadioText(3, "Moved"));
                Assert.Equal("3 Moved", Wcf.Collect(d => d.RadioMessages != null).RadioMessages.ConvertAll(x => x.Channel + " " + x.Text)[0]);
            }
            finally
            {
                proxy.Stop();
            }
        }
    }
}
