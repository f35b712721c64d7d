/*
 * Enumerates five schedule repetition kinds, from Hourly to a one-off Once.
 */
using System.Collections.Concurrent;
using log4net;
using VALSAFEN.Client.Core;

namespace DorbeVex.Common.Scheduler
{
    public enum Frequency
    {
        Hourly,
        Daily,
        Weekly,
        Monthly,
        Once
    }
}
