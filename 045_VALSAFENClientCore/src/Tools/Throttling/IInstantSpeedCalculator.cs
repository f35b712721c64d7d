using System;

namespace VALSAFEN.Client.Core.Tools.Throttling
{
    /// <summary>
    /// Every implementation must be disposed, because the interface extends IDisposable.
    /// </summary>
    public interface IInstantSpeedCalculator : IDisposable
    {
        double SpeedCalculationDuration { get; }

        long AvgBytesPerSecond { get; }

        void Transferred(long bytesCount);

        /// <summary>
        /// All transferred bytes per second, current value + <paramref name="bytesCount"/>
        /// </summary>
        long AvgBytesPerSecondWith(long bytesCount);

        /// <summary>
        /// Clears the window and the totals and restarts the work timer.
        /// </summary>
        void Restart();
    }
}
