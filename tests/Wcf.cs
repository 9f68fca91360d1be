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

        /// <summary>Hosts the simulator's side on a free port the first time it is asked for.</summary>
        public static void Host()
        {
            if (SimPort == 0)
            {
                SimPort = FreePort();
                Sim.SetPort(SimPort);
            }
        }

        public static bool WaitFor(Func<bool> pCondition, int pMilliseconds = 15000)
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
    }
}
