/*
 * One radio text request from the dispatcher: channel and text.
 */
namespace DispatcherComms.DispatcherProxy
{
    public class RadioTextData
    {
        public int Channel { get; set; }
        public string Text { get; set; }
    }
}
