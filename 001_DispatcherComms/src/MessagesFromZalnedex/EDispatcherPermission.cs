/*
 * Permission values in permission messages; NoChange is the zero default.
 */
namespace DispatcherComms.MessagesFromZalnedex
{
    public enum EDispatcherPermission
    {
        NoChange,
        Granted,
        Rescinded,
        Observer
    }
}
