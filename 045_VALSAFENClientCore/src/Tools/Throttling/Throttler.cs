/*
 * Limits transfer speed by sleeping the transferring thread before it records each chunk. Throttle
 * asks IsSwitchedOn, which needs throttling enabled, a non-zero limit and a match on the weekday
 * and time-of-day schedule. When throttling is on, it compares the calculator's average including
 * the new chunk with the limit and sleeps for the time the chunk would take at that limit. Either
 * way the chunk is then reported to the InstantSpeedCalculator, which this class disposes.
 */
using System;
using System.Diagnostics;
using Operations;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.SharedEverywhere.Exstensions;
using Operation = Operations.Operation;
using DorbeVex.Client.Library.Core.Throttling;

namespace VALSAFEN.Client.Core.Tools.Throttling
{
    using VALSAFEN.SharedEverywhere;

    public sealed class Throttler : IThrottler, IDisposable
    {
        readonly object _lockObj = new object();
        private readonly IThreadSleeper _threadSleeper;
        public IThrottlerSettings Settings { get; private set; }

        public Throttler(
            IInstantSpeedCalculator instantSpeedCalculator, 
            IThrottlerSettings settings, 
            IThreadSleeper threadSleeper = null)
        {
            Guard.AgainstNull(instantSpeedCalculator, "instantSpeedCalculator");

            Guard.AgainstNull(settings, "settings");
            Guard.AgainstLessZerro(settings.SpeedThrottlingKbPerSecond, "SpeedThrottlingKbPerSecond");
            InstantSpeedCalculator = instantSpeedCalculator;
            ApplySettings(settings);
            _threadSleeper = threadSleeper ?? new ThreadSleeper();
        }

        public IInstantSpeedCalculator InstantSpeedCalculator { get; }
        
        public void Throttle(long bytes)
        {
            // Settings is read once, so an ApplySettings call from another thread cannot mix old
            // and new values within this call.
            var settings = Settings;
            if (!IsSwitchedOn())
            {
                InstantSpeedCalculator.Transferred(bytes);
                return;
            }

            // The lock serializes throttled callers, so their sleeps happen one after another and
            // each caller sees the bytes recorded by the previous one.
            lock (_lockObj)
            {
                // if no data is transfered then AvgBytesPerSecond is infinity
                var avgBytesPerSecondWith = InstantSpeedCalculator.AvgBytesPerSecondWith(bytes);
                if (avgBytesPerSecondWith > settings.SpeedThrottlingBytesPerSecond())
                {
                    // Example: a 50,000-byte chunk against a limit of 100,000 bytes per second
                    // sleeps 50,000 / 100,000 * 1000 = 500 ms. Truncating to int drops fractions,
                    // so waits under 1 ms are skipped.
                    var extraTime = (int)((double)bytes / settings.SpeedThrottlingBytesPerSecond() * 1000);
                    if (extraTime > 0) // or 1 and more
                    {
                        SysLog.Debug("Throttler: waiting {0} milliseconds", extraTime);
                        _threadSleeper.Sleep(extraTime);
                    }
                }
                InstantSpeedCalculator.Transferred(bytes);
            }
        }

        public bool IsSwitchedOn()
        {
            var settings = Settings;
            if (!settings.SpeedThrottlingEnabled || settings.SpeedThrottlingKbPerSecond == 0)
            {
                return false;
            }
            return GetIsSwitchedOnBySchedule(settings, DateTime.Now);
        }

        public static bool GetIsSwitchedOnBySchedule(IThrottlerSettings throttlerSettings, DateTime dateTime)
        {
            // ThrottleAlways skips both the weekday check and the time check.
            if (throttlerSettings.ThrottleAlways) return true;
            if (!IsFitByWeekDay(throttlerSettings, dateTime)) return false;

            var throttleFromDateTime = TimeSpan.FromMilliseconds(throttlerSettings.ThrottleFromTime);
            var throttleToDateTime = TimeSpan.FromMilliseconds(throttlerSettings.ThrottleToTime);
            return IsFitByTime(throttlerSettings, dateTime, throttleFromDateTime, throttleToDateTime);
        }

        private static bool IsFitByTime(IThrottlerSettings throttlerSettings, DateTime dateTime, TimeSpan from, TimeSpan to)
        {
            // When from is not after to, the window is the inclusive range from..to within one
            // day; otherwise it wraps past midnight. Example: from 22:00 to 06:00 accepts 23:00
            // and 05:00 but rejects 12:00, which is after 06:00 and before 22:00.
            if (throttlerSettings.ThrottleFromTime <= throttlerSettings.ThrottleToTime)
            {
                if (dateTime.TimeOfDay < from
                    || dateTime.TimeOfDay > to)
                {
                    return false;
                }
            }
            else
            {
                if (dateTime.TimeOfDay > to && dateTime.TimeOfDay < from)
                {
                    return false;
                }
            }
            return true;
        }
        private static bool IsFitByWeekDay(IThrottlerSettings throttlerSettings, DateTime dateTime)
        {
            // The same wrap rule applies to DayOfWeek values, from Sunday = 0 to Saturday = 6. A
            // Friday-to-Monday range accepts Saturday and Sunday but rejects Wednesday.
            if (throttlerSettings.ThrottleFromDay <= throttlerSettings.ThrottleToDay)
            {
                if (dateTime.DayOfWeek < throttlerSettings.ThrottleFromDay
                    || dateTime.DayOfWeek > throttlerSettings.ThrottleToDay)
                {
                    return false;
                }
            }
            else
            {
                if (dateTime.DayOfWeek > throttlerSettings.ThrottleToDay
                    && dateTime.DayOfWeek < throttlerSettings.ThrottleFromDay)
                {
                    return false;
                }
            }
            return true;
        }

        public void ApplySettings(IThrottlerSettings throttlerSettings)
        {
            Guard.AgainstNull(throttlerSettings, "throttlerSettings");
            using (var op = this.Operation())
            {
                // Settings of any other type are copied into a new ThrottlerSettings, so later
                // changes to the caller's object do not reach the throttler. A ThrottlerSettings
                // instance is kept as passed.
                if (throttlerSettings.GetType() != typeof(ThrottlerSettings))
                {
                    throttlerSettings = new ThrottlerSettings()
                    {
                        SpeedThrottlingEnabled = throttlerSettings.SpeedThrottlingEnabled,
                        SpeedThrottlingKbPerSecond = throttlerSettings.SpeedThrottlingKbPerSecond,
                        ThrottleAlways = throttlerSettings.ThrottleAlways,
                        ThrottleFromDay = throttlerSettings.ThrottleFromDay,
                        ThrottleFromTime = throttlerSettings.ThrottleFromTime,
                        ThrottleToDay = throttlerSettings.ThrottleToDay,
                        ThrottleToTime = throttlerSettings.ThrottleToTime,
                        ThrottlingEnabled = throttlerSettings.ThrottlingEnabled,
                        ThrottlingMbPerDay = throttlerSettings.ThrottlingMbPerDay
                    };
                }

                if (op.IsDebugEnabled)
                {
                    // Line breaks are stripped so that the serialized settings fit on one log
                    // line.
                    var serializeToString = throttlerSettings.SerializeToString().Replace("\r", "").Replace("\n", "");
                    op.Debug("Throttler:ApplySettings:" + serializeToString);
                }
                Settings = throttlerSettings;
            }
        }

        public void Dispose()
        {
            // Disposes the calculator passed to the constructor, which also unhooks and disposes
            // its timer.
            InstantSpeedCalculator.Dispose();
        }
    }
}
