using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using CalnoNo.TordeTro;
using VALSAFENTools;

namespace CalnoNo.TaskSheduler
{
	/// <summary>
	/// Starts the upload agent (TORNEVO) for a login in one of its run modes, which the first commit
	/// does not hold: the members Global's backup starters call. The agent is the SOSUploadAgent
	/// process that TorneVoManager looks for; a running agent is not started twice.
	/// </summary>
	public static class TaskService
	{
		public enum TORNEVORunMode
		{
			backupnow,
			scheduledbackup,
			pmustart
		}

		public static void StartTORNEVO(Form callerForm, string login, TORNEVORunMode runMode, EventHandler exited)
		{
			if (TorneVoManager.IsTORNEVORunning())
				return;

			Process process = new Process();
			process.StartInfo.FileName = Path.Combine(Services.VALSAFENApplicationPath, "SOSUploadAgent.exe");
			process.StartInfo.Arguments = string.Format("\"{0}\" {1}", login, runMode);
			if (exited != null)
			{
				process.EnableRaisingEvents = true;
				process.Exited += exited;
			}
			process.Start();
		}
	}
}
