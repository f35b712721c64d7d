/*
 * Makes sure the installed baremetal component is at least the version that application settings
 * require, and downloads and silently runs its installer when it is not. The install method first
 * checks the version. It then builds a download address from the directory of the online backup
 * manager URL, the assets/downloads folder and the required version, and saves the installer under
 * a new temporary folder. After running the installer it checks again, waiting in stages, and
 * throws if the version is still too old.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.Common;
using VALSAFEN.Client.Core.Settings;
using Resources = VALSAFEN.Client.Core.Properties.Resources;

namespace DorbeVex.Client.Library.Core.Jallero
{
	public class JalleroVersionManager : IJalleroVersionManager
	{
		private static readonly ILog Log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

		public bool IsNeededVersionInstalled()
		{
			Version version = JalleroHelper.GetJalderiaVersion();
			Log.Info(Resources.IntallingCompatibleBaremetalVersionInfo, ApplicationSettings.CompatibleBaremetalVersion, version);
			// An installed version equal to or above the required one passes; for example,
			// required 2.1.0 with installed 2.3.0 returns true.
			return ApplicationSettings.CompatibleBaremetalVersion <= version;
		}

		public void InstallNeededVersion()
		{
			if (IsNeededVersionInstalled() == false)
			{
				Log.Info(Resources.InstallingCompatibleBaremetalVersion);
				var onlineBackupManagerUri = new Uri(VALSAFEN.Client.Core.Global.RebrandingHolder.OnlineBackupManagerUrl);
				var onlineBackupUriWithoutVersion = GetOnlineBackupUriWithoutVersion(onlineBackupManagerUri);
				var relativeUri = new Uri(
					string.Format(
					              	"{0}/OnlineBackupNext.exe",
					              	ApplicationSettings.CompatibleBaremetalVersion.ToString(3)), UriKind.Relative);
				var absoluteUri =
					new Uri(new Uri(onlineBackupUriWithoutVersion, "assets/downloads/"), relativeUri);
				string temporaryContainer = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
				Directory.CreateDirectory(temporaryContainer);
				string temporaryFile = Path.Combine(temporaryContainer, relativeUri.ToString());
				Log.Info(Resources.DownloadingInstaller, absoluteUri, temporaryFile);
				using (var client = new WebClient())
				{
					client.DownloadFile(address:absoluteUri, fileName: temporaryFile);
				}
				Log.Info(Resources.StartingInstaller, temporaryFile);

				var baremetalInstallProcess = Process.Start(temporaryFile, "/silent");

				// The wait is capped at 30 minutes (30*60*1000 ms), after which execution moves
				// on.
				baremetalInstallProcess.WaitForExit(30*60*1000);

				Log.Info(Resources.DownloadingInstaller, temporaryFile, baremetalInstallProcess.ExitCode);

				Thread.Sleep(5000);

				// After a 5-second pause, a failed check gets one more 40-second wait before the
				// exception is thrown.
				if (IsNeededVersionInstalled() == false)
				{
					Thread.Sleep(40000);
					if (IsNeededVersionInstalled() == false)
					{
						throw new InvalidOperationException(Resources.UnableToUpgradeBaremetal);
					}
				}
			}
		}

		private static Uri GetOnlineBackupUriWithoutVersion(Uri uri)
		{
			var uriString = uri.GetLeftPart(UriPartial.Path);
			return new Uri(uriString.Substring(0, uriString.LastIndexOf('/') + 1));
		}
	}
}
