/*
 * Disposable throttle: Throttle is given byte counts, settings can be applied and read back, and
 * IsSwitchedOn reports whether throttling is on.
 */
namespace DorbeVex.Client.Library.Core.Throttling
{
    using VALSAFEN.Client.Core;
    using System;

    public interface IThrottler : IDisposable
    {
        void Throttle( long bytes );
        void ApplySettings( IThrottlerSettings throttlerSettings );
        bool IsSwitchedOn();
        IThrottlerSettings Settings { get; }
    }
}
