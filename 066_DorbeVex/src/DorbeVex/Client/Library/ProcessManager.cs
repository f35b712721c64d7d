/*
 * Finds and launches local processes. Running checks compare names case-insensitively against
 * every process on the machine. Launch failures are logged through SysLog rather than thrown,
 * except that RunProcess rejects an empty name before it starts its worker thread.
 */
using System.Diagnostics;
using System.Threading;
using DorbeVex.Common;
using Environment = System.Environment;
using SysLog = System.SysLog;

namespace DorbeVex.Client.Library
{
	public static class ProcessManager
	{
		public static bool IsUploadAgentRunning()
		{
			return IsProcessRunning("caldador");
		}

		public static bool IsLocalBackupRunning()
		{
			return IsProcessRunning("ObviTro");
		}

		public static void RunExplorerProcess(string startFolder)
		{
			// Removing "system32" from the system directory leaves its parent, so
			// C:\Windows\system32 gives C:\Windows\explorer.exe.
			ProcessStartInfo psi = new ProcessStartInfo
			{
				FileName = Environment.SystemDirectory.Replace("system32", string.Empty) + "explorer.exe",
				Arguments = @"/n,/e,"
			};

			if (!string.IsNullOrEmpty(startFolder))
			{
				// The folder is quoted so that a path containing spaces stays one argument after
				// the /n,/e, switches.
				psi.Arguments += string.Format("\"{0}\"", startFolder);
			}

			Process.Start(psi);
		}

		public static void RunProcess(string processName)
		{
			if (string.IsNullOrEmpty(processName))
			{
				throw new System.ArgumentNullException("processName");
			}

			// The name is captured per call and handed to the worker thread.
			Thread thread = new Thread(() => StartProcessImp(processName));
			// The start runs on its own thread, so the caller returns at once and any error
			// appears only in the log.
			thread.Start();
		}

		public static bool IsProcessRunning(string processName)
		{
			// Both sides are upper-cased so the match ignores case, and the first match ends the
			// scan.
			processName = processName.ToUpper();
			try
			{
				foreach (Process prc in Process.GetProcesses())
				{
					if (prc.ProcessName.ToUpper() == processName)
					{
						return true;
					}
				}
			}
			catch (System.Exception ex)
			{
				SysLog.Error(ex, "Error finding runing process at IsProcessRunning([{0}])", processName);
			}
			return false;
		}

		private static void StartProcessImp(string processName)
		{
			try
			{
				Process.Start(processName);
			}
			catch (System.Exception ex)
			{
				SysLog.Error(ex, "Error starting process at StartProcessImp([{0}])", processName);
			}
		}
	}
}
