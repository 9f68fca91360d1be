/*
 * Runs a single-client TCP link to TMCAD on the loopback address. A background thread listens on
 * the given port and accepts one connection. It reads a first message, which it treats as a
 * username, echoes it back, marks the link open and starts a receive loop that hands each read to
 * the ElvaTro object. A second background thread exits the application once the last heartbeat is
 * older than the timeout. Outgoing messages end with the AM character, and a lock serializes them;
 * a failed read or write, or a closed connection, goes through ShutdownComms.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ElvaTro
{
    class TMCADComm
    {
        private int port;
        private ElvaTro commDebugger;
        private TcpListener serverSocket;
        private TcpClient clientSocket;
        /// <summary>
        /// Milliseconds taken from DateTimeOffset.Now ticks; refreshHeartbeat sets it and
        /// ConnectionListener compares it with timeout.
        /// </summary>
        private long lastHeartbeat = 0;
        private long timeout = 60000; // heartbeat timeout in ms
        private readonly object syncLock = new object();
        /// <summary>
        /// Terminates every outgoing message; VM separates fields inside one, as in "Heartbeat" +
        /// VM + "1".
        /// </summary>
        private string AM = (char)254 + "";
        private string VM = (char)253 + "";
        private string SVM = (char)252 + "";
        private bool commOpen = false;
        // Keeps the bytes of a character that a read cut apart until the next read brings the rest.
        private readonly Decoder decoder = Encoding.UTF8.GetDecoder();

        public TMCADComm(ElvaTro comm, int port)
        {
            this.commDebugger = comm;
            this.port = port;
            restartHandshake();
        }

        private void restartHandshake()
        {
            // Both threads are background threads, so the constructor returns at once and neither
            // thread keeps the process alive.
            Thread handshake = new Thread(new ThreadStart(SetCommDebugger)) { IsBackground = true };
            handshake.Start();

            Thread listener = new Thread(new ThreadStart(ConnectionListener)) { IsBackground = true };
            listener.Start();
        }

        public void SetCommDebugger()
        {
            IPAddress serverAddress = IPAddress.Parse("127.0.0.1");
            serverSocket = new TcpListener(serverAddress, port);
            clientSocket = null;

            serverSocket.Start();
            // Blocks until a client connects; this is the only accept call, so at most one
            // connection is ever served.
            clientSocket = serverSocket.AcceptTcpClient();

            String username = ReadSocket();
            if (username.Length == 0)
            {
                // The read failed or TMCAD closed the connection: the handshake ends here, as ShutdownComms would.
                clientSocket.Close();
                serverSocket.Stop();
                shutdownApplication();
                return;
            }
            commDebugger.ShowMessageToZalnedex("** TMCAD Handshake >> " + username);

            //immediately response without checking username
            SendTMCADDataImpl(username);

            // Set only after the echo, which therefore uses SendTMCADDataImpl, because
            // SendTMCADData drops messages while commOpen is false.
            commOpen = true;
            commDebugger.ChangeTmcadCommStatus(true);
            refreshHeartbeat();

            Thread receive = new Thread(new ThreadStart(ReceiveTMCADData)) { IsBackground = true };
            receive.Start();
        }

        public void refreshHeartbeat()
        {
            // Ticks are 100 ns, so dividing by TicksPerMillisecond (10,000) yields milliseconds.
            lastHeartbeat = DateTimeOffset.Now.Ticks / TimeSpan.TicksPerMillisecond;
            SendTMCADData("Heartbeat" + VM + "1");
        }

        public void ConnectionListener()
        {
            while (true)
            {
                if (IsCommActive())
                {
                    long now = DateTimeOffset.Now.Ticks / TimeSpan.TicksPerMillisecond;
                    long dur = now - lastHeartbeat;
                    // With timeout 60000 and a 2500 ms sleep, the exit comes between 60 and 62.5
                    // seconds after the last refresh.
                    if (dur > timeout) {
                        shutdownApplication();
                    }
                }

                Thread.Sleep(2500);
            }           
        }

        public bool IsCommActive()
        {
            return commOpen;
        }

        public void ShutdownComms()
        {
            // Makes repeated calls no-ops, since the sockets are closed only on the first one.
            if (commOpen == false) return;

            // Cleared first, so that the receive thread's failing read does not shut down a second time.
            commOpen = false;
            clientSocket.Close();           
            serverSocket.Stop();

            commDebugger.ChangeTmcadCommStatus(false);

            shutdownApplication();
        }

	    void shutdownApplication() {
			if(Application.MessageLoop) {
				Application.Exit();
			} else {
				Environment.Exit(1);
			}
		}

        public void SendTMCADData(String data)
        {
            if (IsCommActive() == false) return;

            SendTMCADDataImpl(data);
        }

        private void SendTMCADDataImpl(String data)
        {
            // Stops messages sent from different threads from interleaving their bytes on the
            // stream.
            lock (syncLock)
            {
                try
                {
                    NetworkStream clientStream = clientSocket.GetStream();

                    byte[] outStream = Encoding.UTF8.GetBytes(data + AM);
                    clientStream.Write(outStream, 0, outStream.Length);
                    clientStream.Flush();
                }
                catch (Exception)
                {
                    ShutdownComms();
                    return;
                }
            }
        }

        public void ReceiveTMCADData()
        {
            while (IsCommActive())
            {
                String data = ReadSocket();
                // A failed read returns "" and that empty string is still passed on before the
                // loop test sees commOpen cleared.
                commDebugger.TmcadDataReceived(data);
            }
        }

        private String ReadSocket()
        {
            try
            {
                NetworkStream clientStream = clientSocket.GetStream();

                // One read returns at most 10025 bytes with no split on AM, so a string may hold
                // part of a message or several.
                byte[] readerBytes = new byte[10025];
                int counter = clientStream.Read(readerBytes, 0, readerBytes.Length);
                if (counter == 0)
                {
                    // TMCAD closed the connection.
                    ShutdownComms();
                    return "";
                }

                char[] chars = new char[readerBytes.Length];
                // UTF-8 never decodes to more chars than bytes, so an array the size of the buffer
                // always has room.
                return new String(chars, 0, decoder.GetChars(readerBytes, 0, counter, chars, 0));
            }
            catch (Exception)
            {
                ShutdownComms();
                return "";
            }

        }
    }
}
