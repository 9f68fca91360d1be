/*
 * Reads the command line: a TMCAD port is required, then an optional simulator address and port
 * that default to localhost and the dispatcher port. It then runs the ElvaTro window. Bad input
 * prints the usage line and returns 1.
 */
using System;
using System.Windows.Forms;
using DispatcherComms.DispatcherProxy;

namespace ElvaTro
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            int tmcadPort;
            int run8Port = DispatcherProxyFactory.DefaultExternalDispatcherPort;
            if (args.Length < 1 || !int.TryParse(args[0], out tmcadPort) || (args.Length > 2 && !int.TryParse(args[2], out run8Port)))
            {
                Console.WriteLine("Usage: ElvaTro.exe TMCADPORT [RUN8ADDRESS] [RUN8PORT]");
                return 1;
            }

            Application.EnableVisualStyles();
            Application.Run(new ElvaTro(tmcadPort, args.Length > 1 ? args[1] : "localhost", run8Port));
            return 0;
        }
    }
}
