/*
 * Gives process-wide Now and UtcNow values that normally read the real clock but can be pinned to
 * a fixed time. Explicit swaps the shared clock for every thread and returns a disposable that
 * puts the real clock back.
 */
using System;

namespace VALSAFEN.Client.Core.Tools
{
    public static class SystemClock
    {
        static IClock _clock = new DefaultClock();
        public static IDisposable Explicit(DateTime now)
        {
            _clock = new ExplicitClock(now);
            // Disposing restores DefaultClock, not whichever clock was active before, so in nested
            // Explicit scopes the real clock returns as soon as the inner scope is disposed.
            return new DisposableAction(() => _clock = new DefaultClock());
        }
        public static DateTime Now
        {
            get
            {
                return _clock.Now;
            }
        }

        public static DateTime UtcNow
        {
            get
            {
                return _clock.UtcNow;
            }
        }
        sealed class DefaultClock : IClock
        {
            DateTime IClock.Now
            {
                get { return DateTime.Now; }
            }

            DateTime IClock.UtcNow
            {
                get { return DateTime.UtcNow; }
            }
        }
        sealed class ExplicitClock : IClock
        {
            private readonly DateTime _now;

            public ExplicitClock(DateTime now)
            {
                _now = now;
            }

            DateTime IClock.Now
            {
                get { return _now; }
            }

            DateTime IClock.UtcNow
            {
                // ToUniversalTime converts Local and Unspecified values from local time and leaves
                // Utc values unchanged, so the Kind of the pinned time decides what UtcNow
                // returns.
                get { return _now.ToUniversalTime(); }
            }
        }
        sealed class DisposableAction : IDisposable
        {
            private readonly Action _action;

            public DisposableAction(Action action)
            {
                if (action == null) throw new ArgumentNullException("action");
                _action = action;
            }

            public void Dispose()
            {
                _action();
            }
        }
    }
}
