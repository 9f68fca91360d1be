/*
 * Signal indications sent between both sides; Stop is the zero default.
 */
namespace DispatcherComms.MessagesFromDispatcher
{
    public enum ESignalIndication
    {
        Stop,
        Proceed,
        Fleet,
        FlagBy
    }
}
