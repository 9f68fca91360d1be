/*
 * Who drives a train in train data; None is the zero default.
 */
namespace DispatcherComms.MessagesFromZalnedex
{
    public enum EEngineerType
    {
        None,
        Player,
        AI
    }
}
