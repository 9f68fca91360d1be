/*
 * One HoldAITrain request as collected: the train and its flag.
 */
namespace DispatcherComms.DispatcherProxy
{
    public class HoldAITrainData
    {
        public int TrainID { get; set; }
        public bool Hold { get; set; }
    }
}
