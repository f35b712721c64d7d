/*
 * Wraps an owning backup session so a reupload pass runs with the owner's server, account,
 * cancellation, throttling and shutdown wiring. Most members forward to the owner. The event bus,
 * statistics, image-stream settings and impersonation context belong to the wrapper. Some members
 * that have no meaning for a reupload return fixed values: no local backup server, zero processed
 * size, no end time and an empty job name. Others throw NotSupportedException: Id, ScheduleType,
 * StartTime, EndTime, IsReportRequired and GetSummary. The impersonation context is created lazily
 * and released by Dispose.
 */
using IThrottler = DorbeVex.Client.Library.Core.Throttling.IThrottler;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Tools.Throttling;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using VALSAFEN.Contracts.Pelnotia.Policy;
using VALSAFEN.SDK;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.ObraLio.Contracts;
using System;
using System.Threading;

namespace VALSAFEN.Client.Core.Engines.Backup
{
	public class ReuploadBackupSession : IBackupSession, IDisposable
	{
		/// <summary>
		/// The session whose state this wrapper shares. It is never null after construction, and
		/// its cancellation objects, termination token and shutdown event are used directly.
		/// </summary>
		private readonly IBackupSession _ownerSession;

		/// <summary>
		/// Stays null until the first GetImpersonationContext call and is then cached, which is why
		/// Dispose uses a null-conditional call.
		/// </summary>
		private IWindowsUserContext _impersonation;

		public ReuploadBackupSession(IEventBus eventBus, IBackupSession ownerSession)
		{
			Bus = Guard.AgainstNull(eventBus, "eventBus");
			_ownerSession = Guard.AgainstNull(ownerSession, "ownerSession");
		}

		public void Dispose()
		{
			// Only the context created by this wrapper is disposed; the owner session is not
			// disposed here.
			_impersonation?.Dispose();
		}

		public Guid BackupSessionId => _ownerSession.BackupSessionId;

		public string Name()
		{
			return _ownerSession.Name();
		}

		public IInfiniscaleServer InfiniscaleServer => _ownerSession.InfiniscaleServer;

		public ILocalBackupServer LocalBackupServer => null;

		public IEventBus Bus { get; }

		public VALSAFEN.Client.Core.AccountManagement.User.Account Account => _ownerSession.Account;

		public IBatcher Batcher => _ownerSession.Batcher;

		public VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces.IProtectRepository ProtectRepository => _ownerSession.ProtectRepository;

		public bool IsUserCanceled => _ownerSession.IsUserCanceled;

		public ICancellation UserCancellation => _ownerSession.UserCancellation;

		public ICancellation AppCancellation => _ownerSession.AppCancellation;

		public BackupType BackupType => _ownerSession.BackupType;

		public ScheduleTypes ScheduleType => throw new NotSupportedException();

		public IWindowsUserContext GetImpersonationContext()
		{
			// Builds the context from the owner's OS user and calling process name. The result is
			// stored, so repeated calls share one context, and Dispose later releases it.
			return _impersonation ?? (_impersonation = WindowsUserContext.GetMultipleImpersonationContext(CurrentOSUser, CallingProcessName));
		}

		public string Id
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Always reports IsReupload, whatever option the owner session carries.
		/// </summary>
		public BackupOption BackupOption => BackupOption.IsReupload;

		public DateTime StartTime => throw new NotSupportedException();

		public DateTime EndTime => throw new NotSupportedException();

		/// <summary>
		/// No time limit applies here: this always returns false, and EndTimeLeft always returns
		/// zero.
		/// </summary>
		public bool IsEndTimeReached(DateTime when)
		{
			return false;
		}

		public TimeSpan EndTimeLeft(DateTime when)
		{
			return TimeSpan.Zero;
		}

		public ICancellation SessionCancellation => _ownerSession.SessionCancellation;

		public bool IsReportRequired
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public IInstantSpeedCalculator InstantSpeedCalculator => _ownerSession.InstantSpeedCalculator;

		public IThrottler Throttler => _ownerSession.Throttler;

		/// <summary>
		/// Not forwarded to the owner. This session has its own statistics slot, separate from the
		/// owner's counters.
		/// </summary>
		public IBackupStatistics Statistics { get; private set; }

		public long ProcessedSize => 0L;

		public IFingerprintCalculator FingerprintCalculator => _ownerSession.FingerprintCalculator;

		public string CurrentOSUser => _ownerSession.CurrentOSUser;

		public string CallingProcessName => _ownerSession.CallingProcessName;

		/// <summary>
		/// The setter writes through to the owner, so replacing the token here also replaces the
		/// token the owner session sees.
		/// </summary>
		public CancellationToken BackupTerminationToken
		{
			get
			{
				return _ownerSession.BackupTerminationToken;
			}
			set
			{
				_ownerSession.BackupTerminationToken = value;
			}
		}

		public ImageStreamSettings ImageStreamSettings { get; set; }

		public Exception AuthException { get; set; }

		/// <summary>
		/// Always true, so account size limits do not stop uploads made through this session.
		/// </summary>
		public bool AllowUploadOverAccountSize => true;

		public bool IsScanForInfectionEnabled { get; set; }

		public PolicyInfo BackupPolicy { get; }

		public string GetJobName()
		{
			return string.Empty;
		}

		public bool IgnorePolicy => false;

		public void StopUpload()
		{
			_ownerSession.StopUpload();
		}

		/// <summary>
		/// Subscriptions are added to and removed from the owner's event directly, so handlers
		/// receive the owner's shutdown notifications.
		/// </summary>
		public event EventHandler OnServiceShutDown
		{
			add
			{
				_ownerSession.OnServiceShutDown += value;
			}
			remove
			{
				_ownerSession.OnServiceShutDown -= value;
			}
		}

		public void ServiceShutDown()
		{
			_ownerSession.ServiceShutDown();
		}

		public void ResetCancellationToken()
		{
			_ownerSession.ResetCancellationToken();
		}

		public IFileReader FileReader => _ownerSession.FileReader;

		public INetworkManager NetworkManager => _ownerSession.NetworkManager;

		public BackupSummary GetSummary()
		{
			throw new NotSupportedException();
		}

		public IBackupServer BackupServer => _ownerSession.BackupServer;
	}
}
