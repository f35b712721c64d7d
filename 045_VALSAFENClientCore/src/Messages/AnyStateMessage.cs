/*
 * A concrete state message with no extra behaviour. Its aggregation template is its own message
 * text, so an aggregate shows that text together with the summed counts.
 */
using System.Diagnostics;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;

namespace VALSAFEN.Client.Core.Messages
{
    [DebuggerDisplay("[{Message}]")]
    public sealed class AnyStateMessage : StateMessageBase
    {
        public AnyStateMessage(string message, ReportLogModes reportLogMode=ReportLogModes.StartAndFinish, LogLevel logLevel = LogLevel.Info, ILog log=null, bool delayedStart = false) : base(message, reportLogMode, logLevel, log, delayedStart)
        {
        }

        protected override string GetAggregateMessageTemplate()
        {
            return Message;
        }
    }
}
