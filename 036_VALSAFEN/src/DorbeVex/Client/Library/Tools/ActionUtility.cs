/*
 * Reads a scheduled task's first action as an ExecAction, retrying when reading its definition
 * throws FileNotFoundException.
 */
using System.Linq;
using System.Threading;
using Operations.Logger;
using Microsoft.Win32.TaskScheduler;

namespace DorbeVex.Client.Library.Tools
{
	public static class ActionUtility
	{
		static readonly ILog Log = Context.I.LogManager.GetLog(typeof (ActionUtility));

		public static ExecAction FirstAction(this Task task)
		{
			return task.FirstActionInternal();
		}

		/// <summary>
		/// With the default of 5, the call is tried up to six times, one second apart, before the
		/// exception is rethrown. It returns null when there are no actions or the first one is not
		/// an ExecAction.
		/// </summary>
		static ExecAction FirstActionInternal(this Task task, int retries = 5)
		{
			try
			{
				return task.Definition.Actions.FirstOrDefault() as ExecAction;
			}
			catch (System.IO.FileNotFoundException e)
			{
				Log.Warn("Can't get task definition. Error: {0}", e);
				if (retries <= 0)
					throw;
				
				// If we get this error, just wait 1 sec and try again.
				Thread.Sleep(1 * 1000);
				return task.FirstActionInternal(retries - 1);
			}
		}
	}
}
