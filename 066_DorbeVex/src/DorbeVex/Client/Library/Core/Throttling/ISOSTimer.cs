/*
 * Disposable timer with Start and the System.Timers Elapsed event.
 */
namespace DorbeVex.Client.Library.Core.Throttling
{
    using System;
    using System.Timers;

    public interface ISOSTimer : IDisposable
    {
        void Start();

        event ElapsedEventHandler Elapsed;
    }
}
