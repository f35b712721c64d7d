/*
 * Disposable contract that records transferred bytes for an average rate, with a variant that
 * includes extra bytes.
 */
namespace DorbeVex.Client.Library.Core.Throttling
{
    using System;
    public interface IInstantSpeedCalculator:IDisposable
    {
        long AvgBytesPerSecond { get; }
        void Transferred( long bytesCount );
        long AvgBytesPerSecondWith( long bytesCount );
        void Restart();
    }
}
