/*
 * Measures transfer speed over a sliding window of the last ten seconds and publishes changes on
 * the event bus. Transferred adds each chunk to the window total and queues it with a stopwatch
 * that marks its age. The timer handler drops entries older than the window and subtracts them
 * from that total. The average divides the window total by the window length, or by the time since
 * start or Restart while that is shorter. The handler raises InstantSpeedChanged when the value
 * changes.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Threading;
using VALSAFEN.SharedContext.Logging;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Core.Throttling;

namespace VALSAFEN.Client.Core.Tools.Throttling
{
    using System.Timers;

    public sealed class InstantSpeedCalculator : Logged, IInstantSpeedCalculator, IDisposable
    {
        public const int StoreDataForLastSeconds = 10;
        private readonly IEventBus _eventBus;
        private readonly ISOSTimer _timer;
        private readonly IStopwatch _workTime;
        private readonly IStopwatch _lastLogRecord; // used for log output
        private readonly IStopwatch _lastNotifySpeedCallback;
        /// <summary>
        /// Entries are in arrival order, oldest first, so trimming stops at the first entry still
        /// inside the window.
        /// </summary>
        private ConcurrentQueue<Tuple<IStopwatch, long>> _transferredBytes = new ConcurrentQueue<Tuple<IStopwatch, long>>();
        private long _transferred; // total bytes at current SpeedCalculationDuration
        private long _transferredTotal; // overall transferred traffic
        private readonly object _lock = new object();
        /// <summary>
        /// Holds the last value raised on the event bus, so an equal value is not raised again.
        /// </summary>
        private long _prevAvgBytesPerSecond;
        private readonly Func<IStopwatch> _stopwatchFactory;

        public InstantSpeedCalculator(IEventBus eventBus, ISOSTimer timer = null, Func<IStopwatch> stopwatchFactory = null)
        {
            if (timer == null)
            {
                timer = new VALSAFENTimer(100);
            }

            if (stopwatchFactory == null)
            {
                stopwatchFactory = () => new VALSAFENStopwatch();
            }

            _stopwatchFactory = stopwatchFactory;
            _eventBus = eventBus;
            _timer = timer;
            _timer.Elapsed += TimerOnElapsed;
            _timer.Start();
            // Stopwatches from the default factory start on creation, so the work time runs from
            // construction.
            _workTime = _stopwatchFactory();
            _lastLogRecord = _stopwatchFactory();
            _lastNotifySpeedCallback = _stopwatchFactory();
        }

        public void Restart()
        {
            lock (_lock)
            {
                _workTime.Restart();
                // The queue is replaced rather than drained, so old entries are never subtracted
                // from the new zero total.
                _transferredBytes = new ConcurrentQueue<Tuple<IStopwatch, long>>();
                _transferred = 0;
                _transferredTotal = 0;
            }
        }

        public double SpeedCalculationDuration
        {
            get { return Math.Min(StoreDataForLastSeconds, _workTime.Elapsed.TotalSeconds); }
        }

        public long AvgBytesPerSecond
        {
            get { return AvgBytesPerSecondWith(0); }
        }

        public void Transferred(long bytesCount)
        {
            Guard.AgainstLessZerro(bytesCount, "bytesCount");

            Interlocked.Add(ref _transferred, bytesCount);
            Interlocked.Add(ref _transferredTotal, bytesCount);
            _transferredBytes.Enqueue(Tuple.Create(_stopwatchFactory(), bytesCount));
        }

        /// <summary>
        /// Example: 600,000 bytes in the window three seconds after start gives 600,000 / 3 =
        /// 200,000 bytes per second. After ten seconds the divisor stays at 10.
        /// </summary>
        public long AvgBytesPerSecondWith(long bytesCount) => (int)((_transferred + bytesCount) / SpeedCalculationDuration);

        /// <summary>
        /// Dispose it always! 
        /// </summary>
        public void Dispose()
        {
            _transferredBytes.Clear();
            // Raising 0 tells listeners that the speed drops to zero once this calculator is gone.
            _eventBus.Event<InstantSpeedChanged>().Raise(0);
            _timer.Elapsed -= TimerOnElapsed;
            _timer.Dispose();
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            long result;
            lock (_lock)
            {
                Tuple<IStopwatch, long> data;
                while (_transferredBytes.TryPeek(out data))
                {
                    if (data.Item1.Elapsed.TotalSeconds <= StoreDataForLastSeconds)
                    {
                        break;
                    }

                    Interlocked.Add(ref _transferred, -data.Item2);
                    _transferredBytes.TryDequeue(out data);
                }

                if (Log.IsDebugEnabled)
                {
                    if (_lastLogRecord.Elapsed.TotalMinutes > 1)
                    {
                        _lastLogRecord.Restart();
                        // Bytes per second are divided by 1024 with integer division and then
                        // multiplied by 8, so 131,072 B/s logs as 1024.
                        Log.Debug("Instant speed is: {0} Kb/s; Transferred: {1}", AvgBytesPerSecond / 1024 * 8, _transferredTotal.ToSizeString());
                    }
                }
            }

            result = AvgBytesPerSecond;
            // Raises at most about once per second, and only when the average differs from the
            // last raised value.
            if (_lastNotifySpeedCallback.Elapsed.TotalSeconds > 1
                && _prevAvgBytesPerSecond != result)
            {
                _lastNotifySpeedCallback.Restart();
                _eventBus.Event<InstantSpeedChanged>().Raise(_prevAvgBytesPerSecond = result);
            }
        }
    }
}
