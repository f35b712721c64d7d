/*
 * Reads a scheduler task's first action as an ExecAction. A FileNotFoundException thrown while
 * reading it is logged, followed by a one-second pause and another attempt, until the retry count
 * runs out.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32.TaskScheduler;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;

namespace VALSAFEN.Integration.Scheduler2
{
    public static class ActionUtility
    {

        private static readonly ILog _log =
            LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        public static ExecAction FirstAction(this Task task)
        {
            // for windows xp systems, task.Definition.Actions.First throws System.IO.FileNotFoundException
            // try to retry this operation
            return FirstActionInternal(task);
        }

        private static ExecAction FirstActionInternal(this Task task, int retries = 5)
        {
            try
            {
                // Returns null when the task has no actions or when its first action is not an
                // ExecAction.
                return task.Definition.Actions.FirstOrDefault() as ExecAction;
            }
            catch (System.IO.FileNotFoundException exception)
            {
                _log.Warn("Can't get task definition. Error: {0}", exception);

                // With the default of 5, at most six attempts are made (5 down to 0), and the
                // sixth failure rethrows the original exception.
                if (retries <= 0)
                {
                    throw;
                }

                Thread.Sleep(1000);
                return FirstActionInternal(task, retries - 1);
            }
        }
    }
}
