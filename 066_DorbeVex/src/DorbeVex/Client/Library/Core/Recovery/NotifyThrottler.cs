/*
 * Runs a caller's action at most once per minimum interval unless forced, timing the gap with a
 * stopwatch that restarts on each run. When a lock object is supplied, the interval is checked
 * again under that lock so only one racing caller runs the action. Without a lock object,
 * concurrent runs are not serialized.
 */
using System;
using System.Diagnostics;
using System.Threading;
using JetBrains.Annotations;

namespace DorbeVex.Client.Library.Core.Recovery {
    public class NotifyThrottler {
        private readonly Stopwatch _st = new Stopwatch ();
        private readonly TimeSpan _minInterval;
        private readonly bool _hasIntervalRestriction;
        private readonly bool _hasSyncObj;
        private readonly object _syncObj;

        public NotifyThrottler (TimeSpan minInterval, object syncObj = null) {
            _minInterval            = minInterval;
            _hasIntervalRestriction = minInterval > TimeSpan.Zero;

            _hasSyncObj = syncObj != null;
            _syncObj    = syncObj;
        }

        public void Notify ([InstantHandle] Action action, bool force) {
            if (!force && !ShouldExecute ()) {
                return;
            }

            if (_hasSyncObj) {
                var lockWasTaken = false;
                object sync      = null;

                try {
                    Monitor.Enter (sync = _syncObj, ref lockWasTaken);

                    // Another thread may have run the action while this one waited for the lock.
                    if (!force && !ShouldExecute ()) {
                        return;
                    }

                    _st.Restart ();
                    action ();
                } finally {
                    if (lockWasTaken) {
                        Monitor.Exit (sync);
                    }
                }
            } else {
                _st.Restart ();
                action ();
            }
        }

        /// <summary>
        /// Returns true before the first run or when the interval is zero or negative; with a 5 s
        /// interval and 3 s elapsed, it returns false.
        /// </summary>
        private bool ShouldExecute () => !_hasIntervalRestriction || !_st.IsRunning || _st.Elapsed > _minInterval;
    }
}
