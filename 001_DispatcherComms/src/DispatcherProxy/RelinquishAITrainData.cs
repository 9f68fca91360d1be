/*
 * One RelinquishAITrain request: the train and its when-stopped flag.
 */
namespace DispatcherComms.DispatcherProxy
{
    public class RelinquishAITrainData
    {
        public int TrainID { get; set; }
        public bool RelinquishWhenStopped { get; set; }
    }
}
