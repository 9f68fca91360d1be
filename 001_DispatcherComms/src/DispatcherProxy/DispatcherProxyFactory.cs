namespace DispatcherComms.DispatcherProxy
{
    public static class DispatcherProxyFactory
    {
        /// <summary>
        /// The port that the simulator hosts the dispatcher service on unless it is told otherwise.
        /// </summary>
        public const int DefaultExternalDispatcherPort = 8004;
    }
}
