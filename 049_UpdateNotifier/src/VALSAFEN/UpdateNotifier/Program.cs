using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Operations;
using Operations.Logger;
using Updater.Shared;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia.ClientApplication;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;

namespace VALSAFEN.UpdateNotifier
{
	/// <summary>
	/// SUpdateNotifier.exe, started without arguments by the scheduled task "Online Backup Update Notifier": checks
	/// the update channel of every account of this device, reports each verdict to central management, offers a
	/// newer version and runs its update, then reports the updater's outcomes.
	/// </summary>
	internal static class Program
	{
		internal static ILog Log = Context.I.LogManager.NullLog;

		[STAThread]
		private static void Main(string[] args)
		{
			try
			{
				Bootstrapper.SetupLogger();
				Bootstrapper.SetupDatabase();
				Bootstrapper.SetupWeb();
				Log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

				var report = new UpdateRunReport(Config.Instance.InstallationId.ToString());
				var signedIn = new List<Account>();
				var accounts = new List<UpdateAccount>();
				foreach (var account in Global.AccountRepository.LoadAll())
				{
					account.RefreshInformation(false);
					if (string.IsNullOrEmpty(account.AuthToken))
					{
						report.RecordAuthenticationFailure(account.Login);
						continue;
					}

					signedIn.Add(account);
					accounts.Add(Check(account, report));
				}

				report.Send(accounts);

				var offered = accounts.FirstOrDefault(a => a.TargetVersion != null);
				if (offered != null && AskToDownload(offered))
					RunUpdate(offered);

				UpdateOutcomeReporter.ForClientRun(signedIn).Report();
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}

		/// <summary>
		/// Asks the server for the account's update channel and the channel for a newer version; the verdict is
		/// recorded for the report, a failed check too.
		/// </summary>
		private static UpdateAccount Check(Account account, UpdateRunReport report)
		{
			Uri channelUrl = null;
			try
			{
				channelUrl = ResolveUpdateChannelUrl(account);
				using (var channel = new PCClientUpdateChannelWrapper(channelUrl))
				{
					var version = channel.FindUpdate(account.Login, account.EntityId, null);
					report.Record(account.Login, version == null ? UpdateVerdict.UpToDate() : UpdateVerdict.Eligible(version.ToString()));
					return new UpdateAccount(account, channelUrl, version);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, account.Login + " - update check failed");
				report.Record(account.Login, UpdateVerdict.CheckFailed(ex.Message));
				return new UpdateAccount(account, channelUrl, null);
			}
		}

		private static Uri ResolveUpdateChannelUrl(Account account)
		{
			using (var wss = WS.Init<IClientService>())
			{
				var result = wss.Channel.ResolveUpdateChannelUrl(new ResolveUpdateChannelRequest
				{
					ClientInfo = new ClientInfo
					{
						EntityID = account.EntityId,
						UserName = account.Login,
						InstallationId = Config.Instance.InstallationId,
						SystemName = Environment.MachineName,
						OsBits = PlatformCheck.OperatingSystemBitness,
						ProductBuildType = ApplicationSettings.BuildTypeString,
						ApplicationVersion = typeof(Program).Assembly.GetName().Version
					}
				});
				return new Uri(result.Url);
			}
		}

		private static bool AskToDownload(UpdateAccount account)
		{
			var text = string.Format(Properties.Resources.Program_Main_A_new_version___0___of__1__is_now_available___you_have__2___Click_to_download_,
				account.TargetVersion, Properties.Resources.Program_Main_Online_Backup_UpdateNotifier, typeof(Program).Assembly.GetName().Version);
			return MessageBox.Show(text, Properties.Resources.Program_Main_Online_Backup_UpdateNotifier, MessageBoxButtons.OKCancel,
				MessageBoxIcon.Information) == DialogResult.OK;
		}

		/// <summary>
		/// Runs the update with its progress window; Update.Run ends the message loop when it is done.
		/// </summary>
		private static void RunUpdate(UpdateAccount account)
		{
			var run = new Update(account).Run();
			Application.Run();
			run.Wait();
		}
	}
}
