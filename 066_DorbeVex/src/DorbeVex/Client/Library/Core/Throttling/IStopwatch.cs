/*
 * Minimal stopwatch contract offering elapsed time and restart.
 */
namespace DorbeVex.Client.Library.Core.Throttling
{
    using System;

    public interface IStopwatch
    {
        TimeSpan Elapsed { get; }
        void Restart();
    }
}
