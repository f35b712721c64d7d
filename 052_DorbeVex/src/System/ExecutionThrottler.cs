using System;
using System.Diagnostics;

namespace System
{
    /// <summary>
    /// used to throttle execution of a function based on time
    /// </summary>
    public class ExecutionThrottler
    {
        private readonly bool watchTimeout;
        private readonly bool hasLock;
        private readonly Stopwatch stopwatch = new Stopwatch();
        private readonly object lockObj;

        public ExecutionThrottler(TimeSpan minInterval, object lockObj = null)
        {
            MinInterval = minInterval;
            // A zero or negative interval turns off time checks, so every call runs.
            watchTimeout = minInterval > TimeSpan.Zero;
            hasLock = lockObj != null;
            this.lockObj = lockObj;
        }

        /// <summary>
        /// gets or sets the minimum time interval to wait between method execution. Can be set to TimeSpan.MaxValue to never run.
        /// </summary>
        public TimeSpan MinInterval { get; set; }



        /// <summary>
        /// executes the function passed
        /// </summary>
        /// <param name="method">method callback to execute if ready</param>
        /// <param name="force">Execute function right away</param>
        public void Execute(Action method, bool force = false)
        {
            // This quick check avoids taking the lock on calls that would be skipped anyway.
            if (!force && !TimeElapsed())
            {
                return;
            }

            if (hasLock)
            {
                lock (lockObj)
                {
                    // The check is repeated under the lock so that a caller which waited does not
                    // run again right after another caller's run.
                    if (!force && !TimeElapsed())
                    {
                        return;
                    }
                    stopwatch.Restart();
                    method();
                }
            }
            else
            {
                stopwatch.Restart();
                method();
            }
        }

        private bool TimeElapsed()
        {
            // MaxValue never runs unless forced. A stopped stopwatch, whether new or Reset, counts
            // as elapsed. Example: with 5 s, calls at 0 s and 6 s run, and a call at 3 s is
            // skipped.
            bool result = MinInterval < TimeSpan.MaxValue && (!watchTimeout || !stopwatch.IsRunning || stopwatch.Elapsed > MinInterval);
            return result;
        }

        /// <summary>
        /// resets the timer
        /// </summary>
        public void Reset()
        {
            stopwatch.Reset();
        }
    }
}
