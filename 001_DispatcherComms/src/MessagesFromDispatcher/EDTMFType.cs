/*
 * Kind of tone in a DTMF message; None is the zero default.
 */
namespace DispatcherComms.MessagesFromDispatcher
{
    public enum EDTMFType
    {
        None,
        DispatchTone,
        EmergencyTone
    }
}
