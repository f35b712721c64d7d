/*
 * Operation that forwards every constructor argument to the base. After each publish that passes
 * the throttle, and once more at disposal, it also calls PublishOnUiThread on itself.
 */
using Operations.Logger;

namespace Operations
{
    public sealed class EventAggrOperation : OperationBase
    {
        public EventAggrOperation(
            string message,
            ReportLogModes reportLogMode = ReportLogModes.StartAndFinish,
            LogLevel logLevel = LogLevel.Informative,
            ILog? log = null,
            bool delayedStart = false,
            OperationBase? parent = null)
            : base(message, reportLogMode, logLevel, log, delayedStart, parent)
        {
        }

        protected override void OnPublished()
        {
            base.OnPublished();
            this.PublishOnUiThread();
        }
    }
}
