/*
 * A Stopwatch exposed as IStopwatch that starts timing in its constructor, so each instance
 * measures time since it was created.
 */
using System.Diagnostics;
using DorbeVex.Client.Library.Core.Throttling;

namespace VALSAFEN.Client.Core.Tools.Throttling
{
    public class VALSAFENStopwatch : Stopwatch, IStopwatch
    {
        public VALSAFENStopwatch()
        {
            Start();
        }

        System.TimeSpan IStopwatch.Elapsed => Elapsed;

        void IStopwatch.Restart()
        {
            Restart();
        }
    }
}
