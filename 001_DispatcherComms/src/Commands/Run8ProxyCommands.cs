/*
 * Holds two commands whose Execute passes an IP address or a port straight to the matching DoSet
 * method on Run8Proxy.
 */
using DispatcherComms.Run8Proxy;

namespace DispatcherComms.Commands
{
    internal class SetRun8IPAddressCommand : ICommand
    {
        internal Run8Proxy.Run8Proxy Run8Proxy { get; set; }
        internal string IPAddress { get; set; }

        #region ICommand Implementation

        public void Execute()
        {
            // There is no try/catch or callback here, so any exception from Run8Proxy, a null one
            // included, leaves Execute.
            Run8Proxy.DoSetRun8IPAddress(IPAddress);
        }

        #endregion ICommand Implementation
    }

    internal class SetRun8PortCommand : ICommand
    {
        internal Run8Proxy.Run8Proxy Run8Proxy { get; set; }
        internal int Port { get; set; }

        #region ICommand Implementation

        public void Execute()
        {
            Run8Proxy.DoSetRun8Port(Port);
        }

        #endregion ICommand Implementation
    }
}
