/*
 * Extends WebBinding so that backup server and central management services get retrying failover
 * clients, and so that backup and upload server names can move to the values held by the refreshed
 * account. After a failure, TryUpdateBackupServerName or TryUpdateUploadServerName marks that
 * server as alarmed and asks for an account refresh. A refresh stores the account's current name,
 * which then overrides the base name in the server name properties, Url<T> and UploadUrl.
 * Refreshes are throttled by a doubling interval; a successful connection clears that server's
 * alarm, and once no server is alarmed the interval returns to 30 seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Web
{
	public class FailOverWebBinding : WebBinding
	{
		private static readonly TimeSpan _defaultDurationBeetwenLastTwoAccountRefreshes = TimeSpan.FromSeconds(30);
		private static readonly TimeSpan _maxDurationBeetwenLastTwoAccountRefreshes = TimeSpan.FromMinutes(8);

		private static readonly HashSet<Type> _failOverBackupServerWebServicesTypes = new HashSet<Type>
			{
				typeof(VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.IBackupDataService),
				typeof(VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.IClientBackupService),
				typeof(VALSAFEN.Contracts.BackupServer.FMS.ProtectService.IProtectService),
				typeof(VALSAFEN.Contracts.BackupServer.RDSS.IRecover),
				typeof(VALSAFEN.Contracts.BackupServer.RDSS.IUtilities),
				typeof(VALSAFEN.Contracts.BackupServer.RDSS.IProcess),
				typeof(VALSAFEN.Contracts.BackupServer.RDSS.IParamlist),
				typeof(VALSAFEN.Contracts.BackupServer.RDSS.IProtectSvc),
				typeof(VALSAFEN.Contracts.BackupServer.RDSS.IBulkWebMethods)
			};
		/// <summary>
		/// The central management contract gets the retrying wrapper, but because it is not in the
		/// backup server set, Url&lt;T&gt; keeps its base host.
		/// </summary>
		private static readonly HashSet<Type> _failOverWebServicesTypes =
			new HashSet<Type>(_failOverBackupServerWebServicesTypes
				.Concat(new[]
					{
						typeof(VALSAFEN.Contracts.CentralManagement.ServiceContracts.ICentralManagementService)
					}));

		/// <summary>
		/// These are set only after an account refresh; while they are empty, the base names and
		/// URLs are used.
		/// </summary>
		volatile string _lastBackupServerName;
		volatile string _lastUploadServerName;

		private readonly object _refreshAccountLock = new object();
		private TimeSpan _durationBeetwenLastTwoAccountRefreshes = TimeSpan.FromSeconds(30);
		/// <summary>
		/// The clock starts at construction, so the first refresh can happen only 60 seconds after
		/// the binding is created.
		/// </summary>
		private DateTime _lastAccountRefresh = DateTime.UtcNow;
		private volatile AlarmServers _alarmServers;

		private Operations.Logger.ILog log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

		[Flags]
		enum AlarmServers
		{
			None = 0,
			BackupServer = 1,
			UploadServer = 2
		}

		public FailOverWebBinding(string infiniscaleServer, string backupServer, string uploadServer, string centralManagementServer,
			string emailServer, bool uploadViaSsl)
			: base(infiniscaleServer, backupServer, uploadServer, centralManagementServer, emailServer, uploadViaSsl)
		{
		}


		/// <summary>
		/// Returns the failover wrapper, whose interceptor retries up to retryAttempts times, only
		/// for the listed contracts.
		/// </summary>
		protected override IWebService<T> CreateWebService<T>(WebParams wp, int? retryAttempts)
		{
			if (!_failOverWebServicesTypes.Contains(typeof(T)))
				return base.CreateWebService<T>(wp, retryAttempts);

			var service = new FailOverBackupServerWebService<T>(this, wp.TimeoutSec, wp.MessageVersion)
				{
					Attempts = retryAttempts
				};
			return service;
		}

		public override string BackupServerName
		{
			get
			{
				if (!string.IsNullOrEmpty(_lastBackupServerName))
					return _lastBackupServerName;
				return base.BackupServerName;
			}
		}

		public override string UploadServerName
		{
			get
			{
				if (!string.IsNullOrEmpty(_lastUploadServerName))
					return _lastUploadServerName;
				return base.UploadServerName;
			}
		}

		public override string UploadUrl
		{
			get
			{
				if (string.IsNullOrEmpty(base.UploadUrl))
					return base.UploadUrl;

				var builder = new UriBuilder(base.UploadUrl) { Host = UploadServerName };
				return builder.ToString();
			}
		}

		public override string Url<T>()
		{
			if (!_failOverBackupServerWebServicesTypes.Contains(typeof(T)) || string.IsNullOrEmpty(_lastBackupServerName))
				return base.Url<T>();

			var builder = new UriBuilder(base.Url<T>()) { Host = _lastBackupServerName };
			return builder.ToString();
		}

		private bool TryRefreshAccountInformation()
		{
			var result = false;
			// TryEnter does not block: while another thread is refreshing, this returns false at
			// once.
			if (Monitor.TryEnter(_refreshAccountLock))
			{
				try
				{
					var timeSpanFromLastCalling = DateTime.UtcNow - _lastAccountRefresh;
					// A refresh is allowed after twice the current interval or after 8 minutes;
					// starting from 30 seconds, successive refreshes need 1, 2, 4, 8, 8...
					// minutes.
					var nextTryDuration = _durationBeetwenLastTwoAccountRefreshes + _durationBeetwenLastTwoAccountRefreshes;
					var canRefresh = timeSpanFromLastCalling >= nextTryDuration
					                 || timeSpanFromLastCalling >= _maxDurationBeetwenLastTwoAccountRefreshes;

					log.Info(
						"Try refresh Account Information. " +
						"Pass time from the last refresh: {0}. " +
						"The duration beetwen last refreshes: {1}. " +
						"The 'canRefresh' = {2}",
						timeSpanFromLastCalling.ToShortString(),
						_durationBeetwenLastTwoAccountRefreshes.ToShortString(),
						canRefresh);

					if (canRefresh)
					{
						Global.Account.RefreshInformation(false);

						result = true;
						_durationBeetwenLastTwoAccountRefreshes = nextTryDuration;
						if (_durationBeetwenLastTwoAccountRefreshes >= _maxDurationBeetwenLastTwoAccountRefreshes)
							_durationBeetwenLastTwoAccountRefreshes = _maxDurationBeetwenLastTwoAccountRefreshes;
						_lastAccountRefresh = DateTime.UtcNow;
					}
				}
				catch (UnableToRefreshAccountInfoException ex)
				{
					log.Error(ex);
					throw;
				}
				catch (Exception ex)
				{
					// Any other failure is only logged: the result stays false and the last
					// refresh time is not moved, so the next try is not delayed further.
					log.Info(ex);
				}
				finally
				{
					Monitor.Exit(_refreshAccountLock);
				}
			}
			return result;
		}

		public override bool TryUpdateBackupServerName(string oldBackupServerName = null)
		{
			// The alarm flag keeps ResetUpdatingServers from restoring the short interval until
			// this server connects successfully again.
			_alarmServers |= AlarmServers.BackupServer;
			if (TryRefreshAccountInformation())
			{
				_lastBackupServerName = Global.Account.CurrentBackupServerName;
				log.Info("The BackupServerName has been updated - {0}", Global.Account.CurrentBackupServerName);
				return true;
			}
			// Without a refresh, true still tells the caller that the current name differs from
			// the host it was using, so it should rebuild its service.
			return !string.Equals(oldBackupServerName, BackupServerName, StringComparison.OrdinalIgnoreCase);
		}

		public override bool TryUpdateUploadServerName()
		{
			_alarmServers |= AlarmServers.UploadServer;
			if (TryRefreshAccountInformation())
			{
				_lastUploadServerName = Global.Account.CurrentUploadServerName;
				log.Info("The UploadServerName has been updated - {0}", Global.Account.CurrentUploadServerName);
				return true;
			}
			return false;
		}

		public override void MarkConnectionToBackupServerAsSuccess()
		{
			ResetUpdatingServers(AlarmServers.BackupServer);
		}

		public override void MarkConnectionToUploadServerAsSuccess()
		{
			ResetUpdatingServers(AlarmServers.UploadServer);
		}

		/// <summary>
		/// Takes the same lock as the refresh, so the interval reset cannot interleave with an
		/// update of the interval.
		/// </summary>
		private void ResetUpdatingServers(AlarmServers server)
		{
			lock (_refreshAccountLock)
			{
				_alarmServers &= ~server;
				if (_alarmServers == AlarmServers.None)
					_durationBeetwenLastTwoAccountRefreshes = _defaultDurationBeetwenLastTwoAccountRefreshes;
			}
		}
	}
}
