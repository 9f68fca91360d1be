/*
 * An end-to-end test starts ElvaTro under mono between a TCP client standing in for TMCAD and the
 * hosted simulator proxy, then checks traffic relayed in both directions. Messages end with AM,
 * with fields split by VM and subfields by SVM. Expect decodes reads into mReceived and takes out
 * whole messages one at a time. Wcf.Host runs first so that SimPort is set before it is passed to
 * the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using DispatcherComms.DispatcherProxy;
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.MessagesFromZalnedex;
using Xunit;

namespace Tests
{
    [Collection("Wcf")]
    public class ElvaTroTests
    {
        private const char AM = (char)254;
        private const char VM = (char)253;
        private const char SVM = (char)252;

        private NetworkStream mTmcad;
        /// <summary>
        /// Holds decoded text past the last complete message, so a read that carries several
        /// messages also serves later Expect calls.
        /// </summary>
        private string mReceived = "";

        private void Send(string pData)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(pData);
            mTmcad.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Reads messages from ElvaTro until pMessage comes; the stream's read timeout bounds the wait.</summary>
        private void Expect(string pMessage)
        {
            byte[] buffer = new byte[10025];
            while (true)
            {
                // A buffered complete message is used before reading again, so the second
                // heartbeat Expect can be met from leftover data.
                int end = mReceived.IndexOf(AM);
                if (end < 0)
                {
                    int count = mTmcad.Read(buffer, 0, buffer.Length);
                    // A zero-byte read means ElvaTro closed the stream, and failing here keeps the
                    // loop from spinning.
                    Assert.NotEqual(0, count);
                    mReceived += Encoding.UTF8.GetString(buffer, 0, count);
                    continue;
                }
                string message = mReceived.Substring(0, end);
                // Removes the message and its AM; a message that differs from pMessage is dropped,
                // so unrelated traffic is skipped.
                mReceived = mReceived.Substring(end + 1);
                if (message == pMessage)
                    return;
            }
        }

        [Fact]
        public void RelaysBetweenTmcadAndTheSimulator()
        {
            Wcf.Host();
            int tmcadPort = Wcf.FreePort();
            // Arguments are the port ElvaTro listens on for TMCAD, then the simulator's host and
            // port.
            Process elvaTro = Process.Start(new ProcessStartInfo("mono", "ElvaTro.exe " + tmcadPort + " localhost " + Wcf.SimPort)
            {
                UseShellExecute = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            try
            {
                TcpClient client = null;
                // Retries until ElvaTro's listener accepts or WaitFor's 20-second default runs
                // out.
                Assert.True(Wcf.WaitFor(() =>
                {
                    try { client = new TcpClient("127.0.0.1", tmcadPort); return true; }
                    catch (SocketException) { return false; }
                }));
                mTmcad = client.GetStream();
                mTmcad.ReadTimeout = 30000;

                Send("alice");
                Expect("alice");
                Send("Heartbeat" + VM + "1" + AM);
                Expect("Heartbeat" + VM + "1");
                Expect("Heartbeat" + VM + "1");

                Wcf.Sim.ChangeDispatchPermission(EDispatcherPermission.Granted, true);
                Expect("DispatcherPermission" + VM + "Granted" + VM + "True");

                Send("ThrowSwitch" + VM + "1" + VM + "7" + VM + "Reversed" + AM);
                IncomingDispatcherData data = Wcf.Collect(d => d.SwitchChangeRequests != null);
                Assert.Equal(new[] { "1 7 Reversed" }, data.SwitchChangeRequests.Select(x => x.Route + " " + x.SwitchID + " " + x.SwitchState));

                Wcf.Sim.SendOccupiedBlocks(1, new List<int> { 3, 5 }, new List<int> { 8 });
                Expect("OccupiedBlocks" + VM + "1" + VM + "3" + SVM + "5" + VM + "8");

                Send("ThrowSwitch" + VM + "1" + VM + "x" + VM + "Reversed" + AM + "ChangeSignal" + VM + "1" + VM + "9" + VM + "Proceed" + AM);
                data = Wcf.Collect(d => d.SignalChangeRequests != null);
                Assert.Null(data.SwitchChangeRequests);
                Assert.Equal(new[] { "1 9 Proceed" }, data.SignalChangeRequests.Select(x => x.Route + " " + x.SignalID + " " + x.SignalIndication));

                // A character whose bytes come in two reads.
                byte[] radio = Encoding.UTF8.GetBytes("SendRadioText" + VM + "2" + VM + "Grüße" + AM);
                // 0xBC is the second byte of ü in UTF-8, so the cut splits that character across
                // two writes, and the pause makes separate reads likely.
                int cut = Array.IndexOf(radio, (byte)0xBC);
                mTmcad.Write(radio, 0, cut);
                System.Threading.Thread.Sleep(500);
                mTmcad.Write(radio, cut, radio.Length - cut);
                data = Wcf.Collect(d => d.RadioMessages != null);
                Assert.Equal(new[] { "2 Grüße" }, data.RadioMessages.Select(x => x.Channel + " " + x.Text));

                // TMCAD closing the connection ends ElvaTro.
                mTmcad.Close();
                Assert.True(elvaTro.WaitForExit(10000));
            }
            finally
            {
                // Runs even after a failed assertion, so a hung ElvaTro is not left running.
                if (!elvaTro.HasExited)
                    elvaTro.Kill();
            }
        }
    }
}
