using System.Threading;
using VALSAFEN.Client.Core.Settings;

namespace VALSAFEN.Client.Core.Tools.Throttling
{
    /// <summary>
    /// Wraps Thread.Sleep so that tests can replace the blocking wait.
    /// </summary>
    class ThreadSleeper: IThreadSleeper
    {
        public void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
