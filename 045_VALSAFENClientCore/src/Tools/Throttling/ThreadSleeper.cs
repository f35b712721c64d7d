/*
 * Default IThreadSleeper for Throttler, which blocks the calling thread for the given
 * milliseconds.
 */
using System.Threading;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.Core.Throttling;

namespace VALSAFEN.Client.Core.Tools.Throttling
{
    class ThreadSleeper: IThreadSleeper
    {
        public void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
