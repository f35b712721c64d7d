using System;
using System.Diagnostics;

namespace VALSAFEN.Utils
{
    /// <summary>
    /// CPU use of this process in percent of all processors, measured between two reads (the
    /// recovery progress reads it once a second); the maximum is the highest value read so far.
    /// </summary>
    public static class ProcessorUsage
    {
        private static readonly object Sync = new object();
        private static TimeSpan _lastProcessorTime;
        private static DateTime _lastRead = DateTime.MinValue;
        private static int _lastUsage;
        private static int _maximumUsage;

        public static int CpuUsageForCurrentProcess
        {
            get
            {
                lock (Sync)
                {
                    DateTime now = DateTime.UtcNow;
                    TimeSpan processorTime;
                    using (Process process = Process.GetCurrentProcess())
                        processorTime = process.TotalProcessorTime;

                    if (_lastRead != DateTime.MinValue && now > _lastRead)
                    {
                        double usage = (processorTime - _lastProcessorTime).TotalMilliseconds
                                       / ((now - _lastRead).TotalMilliseconds * Environment.ProcessorCount) * 100;
                        _lastUsage = (int)Math.Max(0, Math.Min(100, usage));
                        _maximumUsage = Math.Max(_maximumUsage, _lastUsage);
                    }
                    _lastProcessorTime = processorTime;
                    _lastRead = now;
                    return _lastUsage;
                }
            }
        }

        public static int MaximumCpuUsageForCurrentProcess
        {
            get { lock (Sync) return _maximumUsage; }
        }
    }
}
