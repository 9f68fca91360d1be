using System;
using System.Collections.Generic;
using System.Threading;

namespace DispatcherComms.Commands
{
    /// <summary>
    /// Executes commands on worker thread
    /// </summary>
    internal class CommandQueue
    {
        protected readonly Queue<ICommand> mQueue = new Queue<ICommand>();
        private Thread mWorkThread;
        private bool mStopped;
        private int mThreadNumber;

        internal string ThreadName { get; set; }
        internal bool LogQueueSize { get; set; }
        private readonly object mStartLock = new object();

        internal void Start()
        {
            Monitor.Enter(this);
            lock (mStartLock)
            {
                mStopped = false;
                if (ThreadName == null)
                {
                    mWorkThread = new Thread(ExecuteCommand) { IsBackground = true };
                }
                else
                {
                    mWorkThread = new Thread(ExecuteCommand) { Name = ThreadName + "-" + mThreadNumber++, IsBackground = true };
                }
                mWorkThread.Start();
                Monitor.Exit(this);
                Monitor.Wait(mStartLock);
            }
        }

        internal void Stop()
        {
            mStopped = true;
        }

        /// <summary>
        /// Public method for adding an event to the queue
        /// </summary>
        /// <param name="pCommand"></param>
        public void AddCommand(ICommand pCommand)
        { lock (mQueue) { mQueue.Enqueue(pCommand); Monitor.Pulse(mQueue); } }

        /// <summary>
        /// Internal method that's called by a queue object to get
        /// the next event to process.  The thread will block on the Wait() call until
        /// there's an event available.
        /// </summary>
        /// <returns></returns>
        private ICommand GetNextCommand()
        {
                lock (mQueue)
                {
                    if (mQueue.Count == 0)
                    {
                        Monitor.Wait(mQueue);

                        lock (mQueue)
                        { return mQueue.Dequeue(); }
                    }
                    else
                    {
                        return mQueue.Dequeue();
                    }
                }
        }

        /// <summary>
        /// Worker thread execution method
        /// </summary>
        private void ExecuteCommand()
        {
            lock (this)
            {
                lock (mStartLock)
                {
                    Monitor.Pulse(mStartLock);
                }

                while (!mStopped)
                {
                    ICommand ev = GetNextCommand();
                    try
                    {
                        ev.Execute();
                    }
                    catch (Exception)
                    {
                    }

                }
            }
        }
    }
}
