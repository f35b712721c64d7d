/*
 * Adapts an upload size limit to recent outcomes. Failed and Succeeded queue timestamped events,
 * which are trimmed by count and age. A timer periodically sorts those events into size bins
 * bounded by ChunkScales and moves UploadSizeLimit among the bin bounds: down one scale when no
 * bin succeeds over 80% of the time, up one when the best bin is nearly flawless, holds most
 * events and nothing larger was tried, and otherwise to that bin's bound. Callers read the result
 * through UploadSizeLimit or GetUploadSizeLimitInBuffers, and Dispose stops the timer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.SharedEverywhere;
using Operations;

#pragma warning disable 420

namespace VALSAFEN.Plugins.Uploader.S3Cloud.Transfer.Calculators
{
    /// <summary>
    ///     Helper class that computes the upload size limit from the success rates of recent uploads,
    ///     grouped by upload size.
    /// </summary>
    public sealed class AwsUploadSizeLimitCalculator : Logged, IUploadSizeLimitCalculator
    {
        private const int Second = 1000;

        private const int Minute = 60 * Second;

        private const int EventsCountLimitDefault = 5 * 1000;

        private const int EventsLifeTimeLimitMsDefault = 5 * Minute;

        private const int MinRecalcPeriodMsDefault = 15 * Second;
        private const int ReportRatesEveryMs = Minute;

        /// <summary>
        /// Fires Recalc every MinRecalcPeriodMs on a thread-pool thread, so recalculation runs
        /// alongside callers of Failed, Succeeded and UploadSizeLimit.
        /// </summary>
        private readonly Timer _recalcTimer;

        private readonly ConcurrentQueue<UploadEvent> _events = new ConcurrentQueue<UploadEvent>();

        /// <summary>
        /// Timebase for event timestamps and age checks; times are offsets from construction, not
        /// wall-clock time.
        /// </summary>
        private readonly Stopwatch _timeSw = Stopwatch.StartNew();

        /// <summary>
        /// Throttles the grade report; it is restarted only when a report is written.
        /// </summary>
        private readonly Stopwatch _reportSw = Stopwatch.StartNew();

        private const long DefaultStartLimit = 1024L * 1024L * 32L;

        /// <summary>
        /// Upper bounds of the size bins in ascending order, which Recalc relies on for stepping up
        /// and down; the limit moves only between these values unless startWith supplies another.
        /// </summary>
        private static readonly long[] ChunkScales =
            new[]
            {
                /* 8 Mb */ 1024L * 1024L * 8L,
                /* 16Mb */ 1024L * 1024L * 16L,
                /* 32Mb */ 1024L * 1024L * 32L,
                /* 64Mb */ 1024L * 1024L * 64L,
            };

        public AwsUploadSizeLimitCalculator(
            int eventsCountLimit = EventsCountLimitDefault,
            int minRecalcPeriodMs = MinRecalcPeriodMsDefault,
            int eventsLifeTimeLimitMs = EventsLifeTimeLimitMsDefault, 
            long? startWith = null)
        {
            EventsCountLimit = Guard.AgainstLessOrEqualsZerro(eventsCountLimit, parameterName: nameof(eventsCountLimit));
            MinRecalcPeriodMs = Guard.AgainstLessOrEqualsZerro(minRecalcPeriodMs, parameterName: nameof(minRecalcPeriodMs));
            EventsLifeTimeLimitMs = Guard.AgainstLessOrEqualsZerro(eventsLifeTimeLimitMs, parameterName: nameof(eventsLifeTimeLimitMs));
            // A startWith outside ChunkScales gives Recalc an index of -1, so the no-good-rates
            // rule cannot step it down until another rule sets a scale value.
            UploadSizeLimit = startWith ?? DefaultStartLimit;
            // The first tick comes after one period and then every period; the report is logged
            // only once more than a minute has passed since construction or the last report.
            _recalcTimer = new Timer(_ =>
            {
                Recalc();
                if (_reportSw.ElapsedMilliseconds <= ReportRatesEveryMs)
                {
                    return;
                }
                _reportSw.Restart();
                OperationOrLog.Info(GetGradesString());
            }, null, MinRecalcPeriodMs, MinRecalcPeriodMs);
        }

        public long UploadSizeLimit { get; private set; }

        private int EventsCountLimit { get; }

        private int MinRecalcPeriodMs { get; }

        private int EventsLifeTimeLimitMs { get; }

        public void Dispose()
        {
            _recalcTimer?.Dispose();
        }

        public void Failed(long size)
        {
            AddEvent(new UploadEvent(_timeSw.Elapsed, false, size));
        }

        public void Succeeded(long size)
        {
            AddEvent(new UploadEvent(_timeSw.Elapsed, true, size));
        }

        /// <summary>
        /// Rounds down to whole buffers, e.g. 32 MB with 64 KB buffers gives 512; the checked cast
        /// throws OverflowException past int range, and a zero bufferSize throws
        /// DivideByZeroException.
        /// </summary>
        public int GetUploadSizeLimitInBuffers(int bufferSize)
        {
            return checked((int) (UploadSizeLimit / bufferSize));
        }

        /// <summary>
        /// Leaves UploadSizeLimit as is; with no events Recalc returns early, so the limit stays
        /// until new outcomes arrive.
        /// </summary>
        public void Clear()
        {
            _events.Clear();
        }

        private void AddEvent(UploadEvent newEvent)
        {
            _events.Enqueue(newEvent);
            Cleanup();
        }

        /// <summary>
        /// Drops from the oldest end until at most EventsCountLimit remain and the oldest is within
        /// EventsLifeTimeLimitMs; it runs only when an event is added, so stale events linger while
        /// no uploads are reported.
        /// </summary>
        private void Cleanup()
        {
            while (_events.Count > EventsCountLimit || _events.TryPeek(out var evnt) && (_timeSw.Elapsed - evnt.OccurredTime).TotalMilliseconds > EventsLifeTimeLimitMs)
            {
                _events.TryDequeue(out _);
            }
        }

        private void Recalc()
        {
            var grades = GetCurrentGrades();

            // Also true when every recorded size falls outside 1 byte to 64 MB, since such events
            // land in no bin.
            if (grades.All(item => !item.HasEvents))
                return;

            var currentIndex = Array.IndexOf(ChunkScales, UploadSizeLimit);

            // Grades are in ascending size order, so this picks the largest bin that has events
            // and over 80% success.
            var lastGoodGrade = grades.LastOrDefault(IsRateOk);

            if (lastGoodGrade == null)
            {
                // Steps down one scale, e.g. 32 MB to 16 MB; at 8 MB, or with a limit not in
                // ChunkScales, nothing changes.
                if (currentIndex > 0)
                {
                    SetLimit(ChunkScales[currentIndex - 1], explanation: "there are no good rates", grades);
                }
                return;
            }

            // The good bin must hold at least 20% of all events in the snapshot before it may move
            // the limit.
            var canStepUp = lastGoodGrade.EventsCountRate >= 0.2;

            if (!canStepUp)
                return;

            // Example: 6 successes in the 16 MB bin and 4 events in the 8 MB bin give the 16 MB
            // bin a 60% share and 100% success with nothing above, so the limit goes to 32 MB; any
            // event in the 32 MB bin would make it 16 MB instead.
            if (IsRatePerfect(lastGoodGrade) && grades.Skip(lastGoodGrade.Index + 1).All(item => !item.HasEvents))
            {
                // Capped at the last index, so a perfect 64 MB bin keeps the limit at 64 MB.
                var nextIndex = Math.Min(ChunkScales.Length - 1, lastGoodGrade.Index + 1);
                SetLimit(ChunkScales[nextIndex], explanation: "want to try the next level", grades);
                return;
            }

            // Also reached by a perfect bin when a larger bin has events that fall short of 80%
            // success.
            SetLimit(lastGoodGrade.GradeMax, "it has a good success rate", grades);
        }

        private static bool IsRateOk(GradeCell gradeCell) => gradeCell.HasEvents && gradeCell.SuccessRate > 0.8;

        private static bool IsRatePerfect(GradeCell gradeCell) => gradeCell.EventsCountRate > 0.5 && gradeCell.SuccessRate > 0.95;

        /// <summary>
        /// Snapshots the queue and counts events per bin: 1..8 MB, then each next range starts one
        /// byte above the previous bound. EventsCountRate divides by the whole snapshot, so sizes
        /// outside every bin lower each bin's share.
        /// </summary>
        private IReadOnlyCollection<GradeCell> GetCurrentGrades()
        {
            var events = _events.ToArray();

            long gradeMin = 1;

            var result = new List<GradeCell>();

            for (var index = 0; index < ChunkScales.Length; index++)
            {
                var gradeMax = ChunkScales[index];

                var localMin = gradeMin;
                var localMax = gradeMax;
                
                var gradeItems = events.Where(item => item.Size >= localMin && item.Size <= localMax);

                var successCount = 0;
                var failCount = 0;

                foreach (var item in gradeItems)
                {
                    if (item.IsSuccess)
                    {
                        successCount++;
                    }
                    else
                    {
                        failCount++;
                    }
                }

                var eventsCountRate = events.Length == 0 ? 0 : ((double) (successCount + failCount) / events.Length);

                result.Add(new GradeCell(index, gradeMax, successCount, failCount, eventsCountRate));

                gradeMin = gradeMax + 1;
            }

            return result.AsReadOnly();
        }

        private string GetGradesString(IReadOnlyCollection<GradeCell> grades = null)
        {
            if (grades == null)
            {
                grades = GetCurrentGrades();
            }

            // One [bound:success%:share%] block per bin, in bin order, with percentages rounded to
            // whole numbers.
            return string.Join(string.Empty, grades.OrderBy(item=>item.Index).Select(item => $"[{item.GradeMax.ToSizeString()}:{item.SuccessRate * 100:0}%:{item.EventsCountRate * 100:0}%]"));
        }

        /// <summary>
        /// Logs the grades and the reason only when the limit actually changes.
        /// </summary>
        private void SetLimit(long value, string explanation, IReadOnlyCollection<GradeCell> grades)
        {
            var prev = UploadSizeLimit;
            if (!SetLimitInternal(value))
            {
                return;
            }

            OperationOrLog.Info($"{GetGradesString(grades)}\nChanging Limit {prev.ToSizeString()} => {value.ToSizeString()} because {explanation}.");
        }

        private bool SetLimitInternal(long value)
        {
            // Zero maps to the smallest scale, so the limit is never set to 0 here.
            if (value == 0)
            {
                value = ChunkScales.First();
            }

            if (UploadSizeLimit == value)
                return false;

            UploadSizeLimit = value;
            return true;
        }

        /// <summary>
        /// Counts for one size bin; Index is its position in ChunkScales.
        /// </summary>
        private sealed class GradeCell
        {
            public GradeCell(int index, long gradeMax, int successCount, int failCount, double eventsCountRate)
            {
                Index = index;
                GradeMax = gradeMax;
                SuccessCount = successCount;
                FailCount = failCount;
                EventsCountRate = eventsCountRate;
            }

            public int Index { get; }
            public long GradeMax { get; }
            private int SuccessCount { get; }
            private int FailCount { get; }
            public double EventsCountRate { get; }
            private int EventsCount => SuccessCount + FailCount;
            public bool HasEvents => SuccessCount > 0 || FailCount > 0;
            /// <summary>
            /// Zero for an empty bin, which IsRateOk also rules out through HasEvents.
            /// </summary>
            public double SuccessRate => EventsCount == 0 ? 0 : ((double) SuccessCount / EventsCount);
        }

        private sealed class UploadEvent
        {
            public UploadEvent(TimeSpan occurredTime, bool isSuccess, long size)
            {
                OccurredTime = occurredTime;
                IsSuccess = isSuccess;
                Size = size;
            }

            public bool IsSuccess { get; }

            /// <summary>
            /// Offset on the calculator's stopwatch, which Cleanup compares against to judge age.
            /// </summary>
            public TimeSpan OccurredTime { get; }

            public long Size { get; }
        }
    }
}
