/*
 * One TransportPlayerToBlock request: route and block detector ID, as sent.
 */
namespace DispatcherComms.DispatcherProxy
{
    public class TransportBlockData
    {
        public int Route { get; set; }
        public int BlockDetectorID { get; set; }
    }
}
