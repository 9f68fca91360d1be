/*
 * Sends a requested switch state for one switch and route to the Zalnedex endpoint as a
 * DispatcherSwitchMessage when Execute runs.
 */
using DispatcherComms.MessagesFromDispatcher;
using DispatcherComms.DispatcherProxy;

namespace DispatcherComms.Commands
{
    public class ThrowSwitchCommand : ICommand
    {
        internal IWCFZalnedex Zalnedex { get; set; }
        internal ISendMessageCallback Callback { get; set; }
        internal int SwitchID { get; set; }
        internal ESwitchState SwitchState { get; set; }
        internal int Route { get; set; }
        #region ICommand Implementation

        public void Execute()
        {
            try
            {
                // With no endpoint, nothing is sent and nothing is reported; a call that throws is
                // reported to Callback instead of propagating.
                if (Zalnedex != null)
                    Zalnedex.ThrowSwitch(new DispatcherSwitchMessage() { SwitchID = SwitchID, SwitchState = SwitchState, Route = Route } );
            }
            catch
            {
                Callback.MessageFailed();
            }
        }

        #endregion ICommand Implementation
    }
}
