namespace DispatcherComms.Commands
{
    /// <summary>
    /// Base interface for an event that can be put into the queue.
    /// This event can be a communication handler, or any other event
    /// that to be handled in a thread-safe manner.
    /// </summary>
    internal interface ICommand
    {
        void Execute();
    }
}
