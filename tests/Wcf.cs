using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DispatcherComms.DispatcherProxy;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DispatcherProxy is a singleton hosting one service, so every test that uses it runs in this collection.
    /// </summary>
    [CollectionDefinition("Wcf", DisableParallelization = true)]
    public class WcfCollection { }

    /// <summary>
    /// Helpers shared by the tests that talk over a real net.tcp connection on this machine.
    /// </summary>
    public static class Wcf
    {
        public static DispatcherProxy Sim { get { return DispatcherProxy.Instance; } }

        public static int SimPort;

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Hosts the simulator's side on a new free port. Under Mono a session that a dispatcher closed can keep the
        /// old listener from taking new connections once the simulator has sent to it, so each test starts afresh.
        /// </summary>
        public static void Host()
        {
            SimPort = FreePort();
            Sim.SetPort(SimPort);
        }

        public static bool WaitFor(Func<bool> pCondition, int pMilliseconds = 20000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!pCondition())
            {
                if (watch.ElapsedMilliseconds > pMilliseconds)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>Collects what the simulator receives until pDone holds.</summary>
        public static IncomingDispatcherData Collect(Func<IncomingDispatcherData, bool> pDone)
        {
            IncomingDispatcherData all = new IncomingDispatcherData();
            Assert.True(Wcf.WaitFor(() =>
            {
                IncomingDispatcherData d = Wcf.Sim.GetIncomingDispatcherData();
                if (d != null)
                {
                    all.SwitchChangeRequests = d.SwitchChangeRequests ?? all.SwitchChangeRequests;
                    all.SignalChangeRequests = d.SignalChangeRequests ?? all.SignalChangeRequests;
                    all.RadioMessages = d.RadioMessages ?? all.RadioMessages;
                    all.TransportSwitchIndex = d.TransportSwitchIndex ?? all.TransportSwitchIndex;
                    all.TransportBlockData = d.TransportBlockData ?? all.TransportBlockData;
                    all.StopAITrainList = d.StopAITrainList ?? all.StopAITrainList;
                    all.HoldAITrainList = d.HoldAITrainList ?? all.HoldAITrainList;
                    all.RelinquishAITrainList = d.RelinquishAITrainList ?? all.RelinquishAITrainList;
                    all.AIRecrewTrainList = d.AIRecrewTrainList ?? all.AIRecrewTrainList;
                }
                return pDone(all);
            }));
            return all;
        }
    }
}
