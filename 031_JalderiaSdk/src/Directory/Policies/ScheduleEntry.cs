using System;
using Jalderia.Sdk.Tasks;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Structure that represent part of schedule that executes tasks.
    /// </summary>
    public abstract class ScheduleEntry
    {
        internal ScheduleEntry()
        {
        }

        /// <summary>
        /// The time within the period to start task.
        /// </summary>
        public TimeSpan Time { get; internal set; }

        /// <summary>
        /// Start task parameters
        /// </summary>
        public TaskParams Parameters { get; internal set; }
    }

    /// <summary>
    /// Structure that represent part of schedule that executes tasks.
    /// </summary>
    public class MinuteScheduleEntry : ScheduleEntry
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="seconds">seconds of each minute</param>
        /// <param name="parameters">start task parameters</param>
        public MinuteScheduleEntry(int seconds, TaskParams parameters)
            : this()
        {
            // Only 0..59 is accepted, so Time is always under one minute.
            if (seconds < 0 || seconds > 59)
                throw new ArgumentOutOfRangeException("seconds");

            Time = new TimeSpan(0, 0, seconds);
            Parameters = parameters;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MinuteScheduleEntry()
        {
        }

        /// <summary>
        /// Zero based seconds of the minute the job executes.
        /// </summary>
        public int Seconds { get { return Time.Seconds; } }
    }
}
