using System.Timers;
using DorbeVex.Client.Library.Core.Throttling;

namespace VALSAFEN.Client.Core.Tools.Throttling
{
    /// <summary>
    /// A repeating timer that fires every given number of milliseconds once started.
    /// </summary>
    public class VALSAFENTimer : Timer, ISOSTimer
    {
        public VALSAFENTimer(double intervalMs) : base(intervalMs)
        {
        }
    }
}
