/*
 * Base class for a progress message that logs its own lifecycle and pushes updates to the UI at a
 * throttled rate. Each instance gets a process-wide increasing Id and a stopwatch. Unless the
 * start is delayed, the constructor starts the stopwatch and calls Publish. Publish logs a start
 * line once, then hands the message to PublishOnUiThread when forced, when more than
 * ForcePublishQuantity calls have piled up, or when the last publish is over a second old. Dispose
 * marks the state completed, forces a final publish and may log a finish line. Every log line
 * carries the Id, and every line except the start line also carries the elapsed time.
 */
using System;
using System.Diagnostics;
using System.Threading;
using JetBrains.Annotations;
using Operations.Logger;
using Operations;
using VALSAFEN.Client.Core.Logging;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Messages
{
    public abstract class StateMessageBase : ProgressMessage, IDisposable
    {
        /// <summary>
        /// Used whenever the constructor is given no log.
        /// </summary>
        private static readonly ILog SharedLog = LogManager.GetLog<StateMessageBase>();

        /// <summary>
        /// The minimum interval between two consecutive updates, in milliseconds (mSec).
        /// If hit more often then this, the quatity will be ignored.
        /// </summary>
        private const int MinPublishInterval = 1000;

        /// <summary>
        /// Shared by all subclasses; GetNextId increments it atomically, so the first Id handed out
        /// is 1 and no two instances in a process get the same Id.
        /// </summary>
        private static long _idCounter;

        private readonly long id;

        private readonly Stopwatch timer = new Stopwatch();
        /// <summary>
        /// Starts at DateTime.MinValue, so the interval test in Publish passes on the first call.
        /// </summary>
        private DateTime lastPublishTime;

        /// <summary>
        /// Holds number of publish calls done in the given time interval.
        /// it will be reseted after each publish.
        /// </summary>
        private long publishCalls;

        private ReportLogModes reportLogMode;
        private readonly ILog log;

        /// <summary>
        /// Holds 0 until the start line is logged, then 1; Publish sets it with
        /// Interlocked.Exchange so only one caller logs the start line.
        /// </summary>
        private int startMessageLogged;
        private LogLevel logLevel;

        /// <summary>
        /// With delayedStart the stopwatch is not started and nothing is published here, so the
        /// caller decides when Publish first runs.
        /// </summary>
        protected StateMessageBase(string message, ReportLogModes reportLogMode, LogLevel logLevel=LogLevel.Info, ILog log=null, bool delayedStart = false) : base(message)
        {
            this.logLevel = logLevel;
            id = GetNextId();
            this.reportLogMode = reportLogMode;
            this.log = log ?? SharedLog;
            if (!delayedStart)
            {
                timer.Start();
                Publish();
            }
        }

        /// <summary>
        /// Values are bits tested with HasFlag. Publish is 14 and contains the Start and Finish
        /// bits, so it also logs start and finish lines. None is a separate bit that sets neither.
        /// </summary>
        [Flags]
        public enum ReportLogModes
        {
            None        = 1,
            Start       = 2,
            Finish      = 4,
            Publish     = 8 | Start | Finish,
            StartAndFinish = Start | Finish,
        }

        /// <summary>
        /// With the default of 50, the 51st Publish call since the last publish goes out even
        /// inside the one-second interval.
        /// </summary>
        private int forcePublishQuantity = 50;

        public LogLevel LogLevel
        {
            get { return logLevel; }
        }

        public long Id
        {
            get { return id; }
        }

        public ReportLogModes ReportLogMode
        {
            get { return reportLogMode; }
            set { reportLogMode = value; }
        }

        public StateMessageTypes State { get; set; }

        /// <summary>
        /// The message will be published regardless of the interval, when the number of Publish calls
        /// since the last publish exceeds ForcePublishQuantity.
        /// </summary>
        protected int ForcePublishQuantity
        {
            get { return forcePublishQuantity; }
            set { forcePublishQuantity = value; }
        }

        /// <summary>
        /// Begins the aggragation for the current message. The aggregation is used to track the progress of the DIFFERENT operations
        /// Use AddProgress to add new progresses in the aggregated message.
        /// </summary>
        public virtual AggregatedStateMessage BeginAggregation()
        {
            // The aggregate accepts only messages of this instance's runtime type, as AddProgress
            // checks.
            return new AggregatedStateMessage(GetType(), GetAggregateMessageTemplate());
        }

        protected abstract string GetAggregateMessageTemplate();

        /// <summary>
        /// The forced publish makes sure the completed state reaches the UI even if a publish
        /// happened less than a second ago.
        /// </summary>
        public virtual void Dispose()
        {
            State = StateMessageTypes.OperationCompleted;
            Publish(true);
            if (ReportLogMode.HasFlag(ReportLogModes.Finish))
            {
                var message = GetFinishLogMessage();
                log.Write(logLevel, message);}
        }

        [StringFormatMethod("format")]
        public void LogError(Exception exception, string message, params object[] args)
        {
            // The exception's message is appended after a colon, then the result is wrapped like
            // every other custom log line, with the Id and elapsed time.
            message = GetPublishLogMessage("{0}: {1}".F(message, exception.Message.EscapeBraces()), args);
            log.Error(exception, message);
        }

        [StringFormatMethod("format")]
        public void LogError(string message, params object[] args)
        {
            message = GetPublishLogMessage(message, args);
            log.Error(message);
        }

        [StringFormatMethod("format")]
        public void LogDebug(string message, params object[] args)
        {
            message = GetPublishLogMessage(message, args);
            log.Debug(message);
        }

        [StringFormatMethod("format")]
        public void LogWarn(string message, params object[] args)
        {
            message = GetPublishLogMessage(message, args);
            log.Warn(message);
        }

        [StringFormatMethod("format")]
        public void LogInfo(string message, params object[] args)
        {
            message = GetPublishLogMessage(message, args);
            log.Info(message);
        }

        /// <summary>
        /// Publishes the message on the UI thread, unless the previous publish was too recent
        /// and no more than ForcePublishQuantity calls were made since then.
        /// </summary>
        /// <param name="force">Publish regardless of the interval</param>
        public void Publish(bool force = false)
        {
            // True for exactly one call over the instance's lifetime, and only when the Start flag
            // is set.
            var first = ReportLogMode.HasFlag(ReportLogModes.Start) && Interlocked.Exchange(ref startMessageLogged, 1) == 0;
            if (first)
            {
                var message = GetStartLogMessage();
                if (log != null)
                {
                    log.Write(logLevel, message);
                }
            }

            // The counter is incremented on every call, whether or not it publishes, and any one
            // of the three conditions triggers a publish. Math.Abs makes a clock set back by more
            // than a second also count as an elapsed interval.
            if (Interlocked.Increment(ref publishCalls) > ForcePublishQuantity
                    || force
                    || Math.Abs((DateTime.Now - lastPublishTime).TotalMilliseconds) > MinPublishInterval)
            {
                this.PublishOnUiThread();
                lastPublishTime = DateTime.Now;
                // The call that logged the start line does not also log a publish line.
                if (!first)
                {
                    if (ReportLogMode.HasFlag(ReportLogModes.Publish))
                    {
                        var message = GetPublishLogMessage();
                        if (log != null)
                        {
                            log.Write(logLevel, message);
                        }
                    }
                }
                // Reset only after a publish, so the count measures calls since the last one that
                // went out.
                Interlocked.Exchange(ref publishCalls, 0);
            }
        }

        protected virtual string GetFinishLogMessage()
        {
            var message = GetMessage().Replace("{", "{{").Replace("}", "}}");
            // The ╚ ╝ pair closes the ╔ ╗ start line that GetStartLogMessage writes when both
            // flags are set; without a start line the finish line stands alone between ═ marks.
            if (ReportLogMode.HasFlag(ReportLogModes.Start))
            {
                return "╚ {0} ╝ [{1}] {2}".F(message, id, GetElapsed());
            }
            return "═ {0} ═ [{1}] {2}".F(message, id, GetElapsed());
        }

        private string GetMessage()
        {

            return GetMessageInternal();
        }

        /// <summary>
        /// Subclasses override this to change the text that the log line builders embed.
        /// </summary>
        protected virtual string GetMessageInternal()
        {
            return Message;
        }

        public string GetPublishLogMessage()
        {
            var message = GetMessage().Replace("{", "{{").Replace("}", "}}");
            return "╠ {0} ╣ [{1}] {2}".F(message, id, GetElapsed());
        }

        public string GetPublishLogMessage(string customMessage, params object[] args)
        {
            var message = customMessage.F(args).Replace("{", "{{").Replace("}", "}}");
            return "╠ {0} ╣ [{1}] {2}".F(message, id, GetElapsed());
        }

        private string GetStartLogMessage()
        {
            var message = GetMessage().Replace("{", "{{").Replace("}", "}}");
            if (ReportLogMode.HasFlag(ReportLogModes.Finish))
            {
                return "╔ {0} ╗ [{1}]".F(message, id);
            }
            return "═ {0} ═ [{1}]".F(message, id);
        }

        /// <summary>
        /// Picks a format by size: 7.25 seconds gives 07.250, 12 minutes 3.4 seconds gives 12:03.4,
        /// and longer spans give hours, minutes and seconds.
        /// </summary>
        private string GetElapsed()
        {
            var elapsed = timer.Elapsed;
            if (elapsed.TotalMinutes < 1)
            {
                return timer.Elapsed.ToString("ss\\.fff");
            }
            if (elapsed.TotalHours < 1)
            {
                return timer.Elapsed.ToString("mm\\:ss\\.f");
            }
            return timer.Elapsed.ToString("h\\:mm\\:ss");
        }

        private long GetNextId()
        {
            return Interlocked.Increment(ref _idCounter);
        }
    }
}
