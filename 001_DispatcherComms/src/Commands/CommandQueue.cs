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
            // Wakes a worker that waits on an empty queue, so it ends and lets go of this for the next Start.
            lock (mQueue) { Monitor.Pulse(mQueue); }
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
                        if (!mStopped)
                            Monitor.Wait(mQueue);

                        // Empty when Stop woke the worker: there is no command to run.
                        lock (mQueue)
                        { return mQueue.Count == 0 ? null : mQueue.Dequeue(); }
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
                        if (ev != null)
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
