/*
 * Handles updates of the package "JalderiaPackageN", which is bound to an executable at a fixed
 * Program Files path. Its installed version comes from that file's version resource. When an
 * update is found, every process named like the executable is killed before the update runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

using Operations;
using Operations.Logger;

using VALSAFEN.SharedEverywhere;

using Updater.Shared;






namespace DorbeVex.Client.Library.Core.Jallero.VersionManagers
{
	public class UpdateChannelWrapperJalleroRMB : UpdateChannelWrapper
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public UpdateChannelWrapperJalleroRMB()
		{
		}

		/// <summary>
		/// Name of product
		/// </summary>
		public override string ProductName
		{
			get
			{
				return "JalderiaPackageN";
			}
		}

		/// <summary>
		/// Gets the installed version of this product.
		/// </summary>
		/// <returns>Installed product version.</returns>
		public override Version GetInstalledProductVersion()
		{
			Version installedProductVersion = null;

			try
			{
				string executablePath = GetRmbExecutablePath();
				// A missing file leaves the version null; a null FileVersion or an unparsable
				// string throws, and the catch turns that into null.
				if (!executablePath.IsNullOrEmpty() && File.Exists(executablePath))
				{
					FileVersionInfo vInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(executablePath);

					Regex regex = new Regex(@"[0-9]+\.[0-9]+\.[0-9]+\.[0-9]+");
					string matchVersion = regex.Match(vInfo.FileVersion).Value;
					if (matchVersion.IsNullOrEmpty())
					{
						matchVersion = string.Format("{0}.{1}.{2}", vInfo.FileMajorPart, vInfo.FileMinorPart, vInfo.FileBuildPart);
					}

					installedProductVersion = Version.Parse(matchVersion);
				}
			}
			catch (Exception)
			{
				return null;
			}

			return installedProductVersion;
		}

		public override void CheckAndStartUpdateProcess(string accountName, int entityId, Version targetVersion, CancellationToken cancel)
		{
			// An update found for this account and entity closes the running program first; the
			// base call then proceeds whether or not an update was found.
			var availableUpdate = FindUpdate(accountName, entityId, null);
			if (availableUpdate != null)
			{
				PrepareForUpdate();
			}

			base.CheckAndStartUpdateProcess(accountName, entityId, targetVersion, cancel);
		}

		public override void PrepareForUpdate()
		{
			using (Operation operation = OperationExt.Operation(this, 0L, "Close Rapid Photo Downloader", ReportLogModes.All, LogLevel.Info, null, false))
			{
				string executablePath = GetRmbExecutablePath();
				if (!File.Exists(executablePath))
				{
					return;
				}

				// Matches processes by executable name only, so any process with that name is
				// killed wherever it was started from; a missing executable file skips this
				// entirely.
				string processName = Path.GetFileNameWithoutExtension(executablePath);
				var processes = Process.GetProcessesByName(processName);

				operation.Info($"Found {processes.Length} processes");

				foreach (var process in processes)
				{
					process.Kill();
				}
			}
		}

		public string GetRmbExecutablePath()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Tapinstall", "Rapid Photo Downloader", "bin", "raphodo.exe");
		}

		public void StartRmb(bool startEvenAlreadyRunning)
		{
			string rmbFileName = "raphodo.exe";
			bool isRmbAlreadyRun = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(rmbFileName)).Any();
			// Launches when forced or when no process with that name is running, and only if the
			// file exists at the fixed path.
			bool startRmb = startEvenAlreadyRunning || !isRmbAlreadyRun;
			var executable = GetRmbExecutablePath();
			if (startRmb && File.Exists(executable))
			{
				Process.Start(executable);
			}
		}
	}
}
