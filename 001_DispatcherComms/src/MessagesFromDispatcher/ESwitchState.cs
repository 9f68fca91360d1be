/*
 * Switch states used in switch requests; Normal is the zero default.
 */
namespace DispatcherComms.MessagesFromDispatcher
{
    public enum ESwitchState
    {
        Normal,
        Reversed,
        Locked,
        Unlocked,
        InterlockError,
        NoError
    }
}
