using System.Diagnostics;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators
{
    using System;
    using System.Linq;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// The upload size limit calculator.
    /// </summary>
    public sealed class UploadSizeLimitCalculator : Logged, IUploadSizeLimitCalculator, IDisposable
    {
        /// <summary>
        /// The kb.
        /// </summary>
        private const int Kb = 1024;

        /// <summary>
        /// 1s in ms.
        /// </summary>
        private const int Second = 1000;

        /// <summary>
        /// 1m in ms.
        /// </summary>
        private const int Minute = 60 * Second;

        /// <summary>
        /// The buffer size.
        /// </summary>
        public const int BufferSize = 256 * Kb;

        /// <summary>
        /// The events count limit default.
        /// </summary>
        private const int EventsCountLimitDefault = 5000;

        /// <summary>
        /// The events life time limit.
        /// </summary>
        public const int EventsLifeTimeLimitMsDefault = 5 * Minute;

        /// <summary>
        /// The period to recalculate.
        /// </summary>
        public const int MinRecalcPeriodMsDefault = 15 * Second;

        /// <summary>
        /// How frequently to report rates.
        /// </summary>
        private const int ReportRatesEveryMs = Minute;

        /// <summary>
        /// The recalc timer.
        /// </summary>
        private readonly Timer _recalcTimer;

        /// <summary>
        /// The events.
        /// </summary>
        private readonly ConcurrentQueue<UploadEvent> _events = new ConcurrentQueue<UploadEvent>();

        /// <summary>
        /// The timesw.
        /// </summary>
        private readonly Stopwatch _timeSw = Stopwatch.StartNew();

        /// <summary>
        /// The report stopwatch.
        /// </summary>
        private readonly Stopwatch _reportSw = Stopwatch.StartNew();

        /// <summary>
        /// Initializes a new instance of the <see cref="UploadSizeLimitCalculator"/> class.
        /// </summary>
        /// <param name="eventsCountLimit">
        /// The events count limit.
        /// </param>
        /// <param name="minRecalcPeriodMs">
        /// The minimum period to recalculate limit value.
        /// </param>
        /// <param name="eventsLifeTimeLimitMs">
        /// The events life time limit.
        /// </param>
        /// <param name="startWith">
        /// The start with.
        /// </param>
        public UploadSizeLimitCalculator(
            int eventsCountLimit = EventsCountLimitDefault,
            int minRecalcPeriodMs = MinRecalcPeriodMsDefault,
            int eventsLifeTimeLimitMs = EventsLifeTimeLimitMsDefault,
            int? startWith = null)
        {
            EventsCountLimit = Guard.AgainstLessOrEqualsZerro(eventsCountLimit, nameof(eventsCountLimit));
            MinRecalcPeriodMs = Guard.AgainstLessOrEqualsZerro(minRecalcPeriodMs, nameof(minRecalcPeriodMs));
            EventsLifeTimeLimitMs = Guard.AgainstLessOrEqualsZerro(eventsLifeTimeLimitMs, nameof(eventsLifeTimeLimitMs));

            // The timer first fires one recalculation period after construction and then at that
            // period; rates are logged at most once a minute.
            _recalcTimer = new Timer(
                obj =>
                    {
                        Recalc();
                        if (_reportSw.ElapsedMilliseconds > ReportRatesEveryMs)
                        {
                            _reportSw.Restart();
                            OperationOrLog.Info(GetGradesString());
                        }
                    },
                null,
                MinRecalcPeriodMs,
                MinRecalcPeriodMs);

            // Without a start value the limit saved in the settings is used, so a limit chosen
            // earlier carries over between runs.
            UploadSizeLimit = startWith ?? Config.Instance.GcpChunkSizeLimitBytes;
        }

        /// <summary>
        /// Get current size for upload.
        /// </summary>
        public long UploadSizeLimit { get; private set; }

        /// <summary>
        /// Gets the events count limit.
        /// </summary>
        private int EventsCountLimit { get; }

        /// <summary>
        /// Gets the minimum period to recalculate.
        /// </summary>
        private int MinRecalcPeriodMs { get; }

        /// <summary>
        /// The max events life time.
        /// </summary>
        private int EventsLifeTimeLimitMs { get; }

        private string GetGradesString(IReadOnlyCollection<GradeCell> grades = null)
        {
            if (grades == null)
            {
                grades = GetCurrentGrades();
            }
            return string.Join(string.Empty, grades.OrderBy(item => item.Index).Select(item => $"[{item.GradeMax.ToSizeString()}:{item.SuccessRate * 100:0}%:{item.EventsCountRate * 100:0}%]"));
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        public void Dispose()
        {
            _recalcTimer?.Dispose();
        }
        
        /// <summary>
        /// The failed upload.
        /// </summary>
        /// <param name="size">
        /// The size.
        /// </param>
        public void Failed(long size)
        {
            AddEvent(new UploadEvent(_timeSw.Elapsed, false, size));
        }

        /// <summary>
        /// The success upload.
        /// </summary>
        /// <param name="size">
        /// The size.
        /// </param>
        public void Succeeded(long size)
        {
            AddEvent(new UploadEvent(_timeSw.Elapsed, true, size));
        }

        /// <summary>
        /// Count of subbuffers of small parts buffer allowed to upload.
        /// </summary>
        public int GetUploadSizeLimitInBuffers(int bufferSize)
        {
            // The limit is divided with rounding down: a limit of 1 MiB with 256 KiB buffers gives
            // 4; a limit smaller than one buffer gives 0, and a result above int range throws.
            return checked((int)(UploadSizeLimit / bufferSize));
        }

        /// <summary>
        /// The add event.
        /// </summary>
        /// <param name="newEvent">
        /// The new event.
        /// </param>
        private void AddEvent(UploadEvent newEvent)
        {
            _events.Enqueue(newEvent);
            // Trims only when events are added, so old events stay in the queue while no uploads
            // report.
            Cleanup();
        }

        /// <summary>
        /// The cleanup.
        /// </summary>
        private void Cleanup()
        {
            // Drops the oldest events while there are more than the count limit or the oldest is
            // older than the lifetime; events are queued in time order, so checking the head is
            // enough.
            while (_events.Count > EventsCountLimit || (_events.TryPeek(out var item) && (_timeSw.Elapsed - item.OccurredTime).TotalMilliseconds > EventsLifeTimeLimitMs))
            {
                _events.TryDequeue(out _);
            }
        }

        /// <summary>
        /// Recalculate the Upload Size .
        /// </summary>
        public void Recalc()
        {
            var gradesMatrix = GetCurrentGrades();
            if (gradesMatrix.All(item => !item.HasEvents))
            {
                return;
            }

            // check limit is not exceed
            var currentGradeIndex = Array.IndexOf(DataBuffersInChunkScales, UploadSizeLimit);
            // Picks the largest size grade whose success rate is above 80 %.
            var goodGrade = gradesMatrix.LastOrDefault(IsRateOk);

            if (goodGrade == null)
            {
                // With no good grade the limit steps down one level, never below the smallest
                // size.
                if (currentGradeIndex > 0)
                {
                    SetLimit(DataBuffersInChunkScales[currentGradeIndex - 1], "there are no good rates", gradesMatrix);
                }

                return;
            }

            // A good grade holding fewer than 20 % of all recent events is too thin a sample, so
            // the limit is left as it is.
            if (goodGrade.EventsCountRate < 0.2)
            {
                return;
            }

            // With a perfect grade and no events above it, the limit rises one level to probe
            // larger chunks, capped at the largest scale.
            if (IsRatePerfect(goodGrade)
                && gradesMatrix.Skip(goodGrade.Index + 1).All(item => !item.HasEvents))
            {
                var nextGradeIndex = Math.Min(DataBuffersInChunkScales.Length - 1, goodGrade.Index + 1);
                SetLimit(DataBuffersInChunkScales[nextGradeIndex], "want to try the next level", gradesMatrix);
                return;
            }

            SetLimit(goodGrade.GradeMax, "it has a good success rate", gradesMatrix);
        }

        /// <summary>
        /// Is success rate okay.
        /// </summary>
        /// <param name="gradeCell">
        /// The grade cell.
        /// </param>
        /// <returns>
        /// Boolean flag.
        /// </returns>
        private bool IsRateOk(GradeCell gradeCell)
        {
            return gradeCell.HasEvents && gradeCell.SuccessRate > 0.8;
        }

        /// <summary>
        /// Is success rate perfect.
        /// </summary>
        /// <param name="gradeCell">
        /// The grade cell.
        /// </param>
        /// <returns>
        /// Boolean flag.
        /// </returns>
        private bool IsRatePerfect(GradeCell gradeCell)
        {
            return gradeCell.EventsCountRate > 0.5 && gradeCell.SuccessRate > 0.95;
        }

        /// <summary>
        /// Multi-step chunk sizes.
        /// </summary>
        private static readonly long[] DataBuffersInChunkScales =
        {
            BufferSize,
            2 * BufferSize,
            4 * BufferSize,
            8 * BufferSize,
            16 * BufferSize,
            32 * BufferSize,
            64 * BufferSize
        };

        /// <summary>
        /// Get current grades.
        /// </summary>
        /// <returns>
        /// Matrix of grades.
        /// </returns>
        private IReadOnlyCollection<GradeCell> GetCurrentGrades()
        {
            var eventsSnapshot = _events.ToArray();

            // Grades split sizes into ranges that do not overlap: 1 to 256 KiB, then 256 KiB + 1
            // to 512 KiB, and so on; events above the largest size or of size 0 fall in no grade.
            var gradeMin = 1L;
            var result = new List<GradeCell>();
            for (var i = 0; i < DataBuffersInChunkScales.Length; i++)
            {
                var gradeMax = DataBuffersInChunkScales[i];
                var events = eventsSnapshot.Where(item => item.Size >= gradeMin && item.Size <= gradeMax);
                int successCount = 0;
                int failCount = 0;
                foreach (var eventItem in events)
                {
                    if (eventItem.IsSuccess)
                    {
                        successCount++;
                    }
                    else
                    {
                        failCount++;
                    }
                }

                // The share is of all events in the snapshot, so shares of all grades add up to at
                // most 1; with no events this is 0/0, which is NaN, and that grade has no events.
                var rate = (double)(successCount + failCount) / eventsSnapshot.Length;

                result.Add(new GradeCell(i, gradeMax, successCount, failCount, rate));
                gradeMin = gradeMax + 1;
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// The grade cell.
        /// </summary>
        private sealed class GradeCell
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="GradeCell"/> class.
            /// </summary>
            /// <param name="index">
            /// The index.
            /// </param>
            /// <param name="gradeMax">
            /// The grade max.
            /// </param>
            /// <param name="successCount">
            /// The success count.
            /// </param>
            /// <param name="failCount">
            /// The failed count.
            /// </param>
            /// <param name="eventsCountRate">
            /// The events count rate.
            /// </param>
            public GradeCell(int index, long gradeMax, int successCount, int failCount, double eventsCountRate)
            {
                Index = index;
                GradeMax = gradeMax;
                SuccessCount = successCount;
                FailCount = failCount;
                EventsCountRate = eventsCountRate;
            }

            /// <summary>
            /// Gets the index.
            /// </summary>
            public int Index { get; }

            /// <summary>
            /// Gets the grade max limit.
            /// </summary>
            public long GradeMax { get; }

            /// <summary>
            /// Gets the success count.
            /// </summary>
            private int SuccessCount { get; }

            /// <summary>
            /// Gets the failed count.
            /// </summary>
            private int FailCount { get; }

            /// <summary>
            /// Gets the events count rate.
            /// </summary>
            public double EventsCountRate { get; }

            /// <summary>
            /// Gets the events count.
            /// </summary>
            private int EventsCount => SuccessCount + FailCount;

            /// <summary>
            /// Gets a value indicating whether has events.
            /// </summary>
            public bool HasEvents => SuccessCount > 0 || FailCount > 0;

            /// <summary>
            /// Gets the success rate.
            /// </summary>
            public double SuccessRate => (double)SuccessCount / EventsCount;

            /// <summary>
            /// The to string.
            /// </summary>
            /// <returns>
            /// The System.String.
            /// </returns>
            public override string ToString()
            {
                return $"{GradeMax}: x{EventsCount}, {Math.Round(SuccessRate * 100, 1)}%, {Math.Round(EventsCountRate * 100, 1)}%";
            }
        }

        /// <summary>
        /// The upload event.
        /// </summary>
        private sealed class UploadEvent
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="UploadEvent"/> class.
            /// </summary>
            /// <param name="occurredTime">
            /// The occurred time.
            /// </param>
            /// <param name="isSuccess">
            /// The is success.
            /// </param>
            /// <param name="size">
            /// The size.
            /// </param>
            public UploadEvent(TimeSpan occurredTime, bool isSuccess, long size)
            {
                OccurredTime = occurredTime;
                IsSuccess = isSuccess;
                Size = size;
            }

            /// <summary>
            /// Gets a value indicating whether the upload succeeded.
            /// </summary>
            public bool IsSuccess { get; }

            /// <summary>
            /// Gets the occurred time.
            /// </summary>
            public TimeSpan OccurredTime { get; }

            /// <summary>
            /// Gets the size.
            /// </summary>
            public long Size { get; }
        }

        /// <summary>
        /// The log change.
        /// </summary>
        /// <param name="explanation">
        /// The explanation.
        /// </param>
        /// <param name="previousValue">
        /// The previous value.
        /// </param>
        /// <param name="newValue">
        /// The new value.
        /// </param>
        /// <param name="grades">
        /// The grades.
        /// </param>
        private void LogChange(string explanation, long previousValue, long newValue, IReadOnlyCollection<GradeCell> grades)
        {
            OperationOrLog.Info($"{GetGradesString(grades)}{Environment.NewLine}Changing Limit {previousValue.ToSizeString()} (x{previousValue / BufferSize}) => {newValue.ToSizeString()} (x{newValue / BufferSize}) because {explanation}.");
        }

        /// <summary>
        /// The set limit.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="explanation">
        /// The explanation.
        /// </param>
        /// <param name="grades">
        /// The grades.
        /// </param>
        private void SetLimit(long value, string explanation, IReadOnlyCollection<GradeCell> grades)
        {
            var previous = UploadSizeLimit;
            if (!SetLimitInternal(value))
            {
                return;
            }

            LogChange(explanation, previous, value, grades);
            // Each change is written to the settings at once, so the next calculator started
            // without a start value begins from it.
            Config.Instance.GcpChunkSizeLimitBytes = value;
            Config.Instance.Save();
        }

        /// <summary>
        /// The set limit internal.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// Boolean flag.
        /// </returns>
        private bool SetLimitInternal(long value)
        {
            // A limit of 0 is raised to the smallest size, one buffer.
            if (value == 0)
            {
                value = DataBuffersInChunkScales.First();
            }

            if (UploadSizeLimit == value)
            {
                return false;
            }

            UploadSizeLimit = value;
            return true;
        }

        /// <summary>
        /// Clear internal cache.
        /// </summary>
        public void Clear()
        {
            _events.Clear();
        }
    }
}
