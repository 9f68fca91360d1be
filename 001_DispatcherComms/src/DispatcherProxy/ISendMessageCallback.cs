/*
 * Lets a command report that sending its message threw an exception.
 */
namespace DispatcherComms.DispatcherProxy
{
    public interface ISendMessageCallback
    {
        void MessageFailed();
    }
}
