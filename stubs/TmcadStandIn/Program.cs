// A stand-in for the TMCAD dispatching program, which can't be had here. It does TMCAD's part of the
// link to ElvaTro and nothing more: it connects, sends the user name and waits for its echo, sends a
// heartbeat every 20 seconds, sends each typed line as one message and prints each message it receives.
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TmcadStandIn
{
    class Program
    {
        const char AM = (char)254;
        const char VM = (char)253;
        const char SVM = (char)252;

        static NetworkStream stream;
        static string received = "";

        static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], out port))
            {
                Console.WriteLine("Usage: TmcadStandIn.exe TMCADPORT USERNAME");
                return 1;
            }

            stream = new TcpClient("127.0.0.1", port).GetStream();
            byte[] name = Encoding.UTF8.GetBytes(args[1]);
            stream.Write(name, 0, name.Length);
            string echo = NextMessage();
            Console.WriteLine(echo == args[1] ? "Connected as " + echo : "Unexpected answer: " + echo);

            new Thread(PrintMessages) { IsBackground = true }.Start();
            new Thread(() => { while (true) { Send("Heartbeat" + VM + "1"); Thread.Sleep(20000); } }) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Length > 0)
                    Send(line.Replace('|', VM).Replace(',', SVM));
            }
            return 0;
        }

        static void Send(string pMessage)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(pMessage + AM);
            lock (stream)
                stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads until a whole message has arrived and returns it; ends the program when ElvaTro closes the link.
        /// </summary>
        static string NextMessage()
        {
            byte[] buffer = new byte[10025];
            while (received.IndexOf(AM) < 0)
            {
                int count;
                try { count = stream.Read(buffer, 0, buffer.Length); }
                catch (System.IO.IOException) { count = 0; }
                if (count == 0)
                {
                    Console.WriteLine("ElvaTro closed the connection");
                    Environment.Exit(0);
                }
                received += Encoding.UTF8.GetString(buffer, 0, count);
            }
            string message = received.Substring(0, received.IndexOf(AM));
            received = received.Substring(message.Length + 1);
            return message;
        }

        static void PrintMessages()
        {
            while (true)
                Console.WriteLine(NextMessage().Replace(VM, '|').Replace(SVM, ','));
        }
    }
}
