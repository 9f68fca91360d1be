/*
 * One TransportPlayer request; SwitchID holds the switch index that was sent.
 */
namespace DispatcherComms.DispatcherProxy
{
    public class TransportData
    {
        public int Route { get; set; }
        public int SwitchID { get; set; }
    }
}
