using System;
using System.Threading.Tasks;
using Operations.Logger;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.CentralManagement.DataContracts;
using VALSAFEN.Contracts.CentralManagement.ServiceContracts;

namespace VALSAFEN.Client.Core.Engines.Recovery.CM
{
	using Event = VALSAFEN.Contracts.CentralManagement.DataContracts.Event;
	using Settings = VALSAFEN.Contracts.CentralManagement.DataContracts.Settings;

	/// <summary>
	/// Sends the account's events of this computer to central management (the Central Management
	/// Service): reads the account's monitoring settings and logs events under the account's token.
	/// A failed call is logged and the job goes on.
	/// </summary>
	public class CentralManagementEventSender : Logged
	{
		private readonly Account _account;

		public CentralManagementEventSender(Account account)
		{
			_account = Guard.AgainstNull(account, "account");
		}

		/// <summary>
		/// The monitoring settings of the account on this computer; null when the server cannot
		/// be asked.
		/// </summary>
		protected Settings GetSettings()
		{
			try
			{
				using (var ws = WS.Init<ICentralManagementService>())
				{
					return ws.Channel.GetSettings(Environment.MachineName, _account.Login, _account.AuthToken);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Cannot get central management settings for [{0}]", _account.Login);
				return null;
			}
		}

		/// <summary>
		/// An event of this account and computer, dated now.
		/// </summary>
		protected Event BuildBaseEvent()
		{
			return new Event
			{
				AccountName = _account.Login,
				SystemName = Environment.MachineName,
				ClientDate = DateTime.Now
			};
		}

		protected void SendEvent(Event ev)
		{
			try
			{
				using (var ws = WS.Init<ICentralManagementService>())
				{
					ws.Channel.LogEvent(ev, _account.AuthToken);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Cannot send central management event [{0}]", ev.EventType);
			}
		}

		/// <summary>
		/// The verdict of an update check of this installation, sent as a client update event.
		/// </summary>
		public void SendClientUpdateCheckEvent(string clientInstallationId, string targetVersion, ClientUpdateEventType eventType,
			ClientUpdateGate? gate, DateTimeOffset? availableFrom, string summary, DateTimeOffset clientDate)
		{
			SendClientUpdateEvent(new IncomingClientUpdateEvent
			{
				SystemId = clientInstallationId,
				TargetVersion = targetVersion,
				ClientUpdateEventType = eventType,
				Gate = gate,
				AvailableFrom = availableFrom,
				Summary = summary,
				ClientDate = clientDate
			});
		}

		/// <summary>
		/// Sends a client update event of this account and computer; a failed call reaches the caller.
		/// </summary>
		public void SendClientUpdateEvent(IncomingClientUpdateEvent ev)
		{
			ev.AccountName = _account.Login;
			ev.SystemName = Environment.MachineName;
			using (var ws = WS.Init<ICentralManagementService>())
			{
				ws.Channel.LogClientUpdateEvent(ev, _account.AuthToken);
			}
		}

		/// <summary>
		/// The end of a recovery run, sent as a recovery event when the account's settings ask for
		/// recovery events; a failed call is logged.
		/// </summary>
		public async Task SendRecoveryFinishedEvent(IRecoveryProgress progress)
		{
			var settings = GetSettings();
			if (settings == null || !settings.DoSendRecoveryEvents)
				return;
			try
			{
				using (var ws = WS.Init<ICentralManagementService>())
				{
					await ws.Channel.LogRecoveryEventAsync(new IncomingRecoveryEvent
					{
						AccountName = _account.Login,
						SystemName = Environment.MachineName,
						IncomingRecoveryEventType = progress.IsFailed ? IncomingRecoveryEventType.RecoveryFailed : IncomingRecoveryEventType.RecoveryCompleted,
						ClientDate = DateTimeOffset.Now,
						RecoveryId = progress.RecoveryId,
						RecoveryDuration = (long)progress.RecoveryTime.TotalSeconds,
						Progress = progress.TotalSize == 0 ? 100 : (int)(progress.CompletedSize * 100 / progress.TotalSize)
					}, _account.AuthToken);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Cannot send central management recovery event [{0}]", progress.RecoveryId);
			}
		}

		/// <summary>
		/// The outcome of a migration pass of this account, as a migration snapshot event; a
		/// failed call is logged.
		/// </summary>
		public void SendMigrationSnapshotEvent(string systemName, VALSAFEN.Client.Core.Engines.Migration.MigrationSnapshotReport report)
		{
			var ev = new IncomingMigrationSnapshotEvent
			{
				AccountName = _account.Login,
				SystemName = systemName,
				MigrationSnapshotEventType = report.Outcome,
				ClientDate = DateTimeOffset.Now,
				SnapshotSkippedForToday = report.SnapshotSkippedForToday,
				KnownFileCount = report.KnownFileCount,
				PresentFileCount = report.PresentFileCount,
				SkippedFileCount = report.SkippedFileCount,
				SnapshotFormat = report.SnapshotFormat,
				SourceLatestBackup = report.SourceLatestBackup,
				SourceRefreshedUtc = report.SourceRefreshedUtc,
				SourceState = report.SourceState,
				WalkMilliseconds = (long?)report.WalkDuration?.TotalMilliseconds,
				PackMilliseconds = (long?)report.PackDuration?.TotalMilliseconds,
				UploadMilliseconds = (long?)report.SendDuration?.TotalMilliseconds,
				ArtifactSize = report.ArtifactSize,
				Summary = report.Summary
			};
			try
			{
				using (var ws = WS.Init<ICentralManagementService>())
				{
					ws.Channel.LogMigrationSnapshotEvent(ev, _account.AuthToken);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Cannot send migration snapshot event [{0}]", ev.MigrationSnapshotEventType);
			}
		}
	}
}
