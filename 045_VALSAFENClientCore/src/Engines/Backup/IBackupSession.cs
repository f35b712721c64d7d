/*
 * The state and services of one backup run: its identity and name, time window, account and
 * policy, and backup type, schedule and option. It also carries the throttler, file reader,
 * network manager, servers, statistics, event bus and three cancellation sources. The session is
 * disposable and also holds a few mutable flags and a settable termination token.
 */
using IThrottler = DorbeVex.Client.Library.Core.Throttling.IThrottler;
using DorbeVex.ObraLio.Contracts;
using System;
using System.Threading;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Tools.Throttling;
using VALSAFEN.Client.Core.Web;
using DorbeVex.Client.Library.Core.Impersonation;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using VALSAFEN.Contracts.Pelnotia.Policy;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface IBackupSession: IDisposable
    {
        /// <summary>
        /// Returns a Windows user context for impersonation through a method rather than a
        /// property.
        /// </summary>
        IWindowsUserContext GetImpersonationContext();

        /// <summary>
        /// A settable string that is separate from the read-only Guid BackupSessionId.
        /// </summary>
        string Id { get; set; }

        Guid BackupSessionId { get; }

        string Name();

        /// <summary>
        /// Both this and EndTimeLeft take the time to compare as an argument rather than a fixed
        /// moment.
        /// </summary>
        bool IsEndTimeReached(DateTime when);

        TimeSpan EndTimeLeft(DateTime when);

        IInstantSpeedCalculator InstantSpeedCalculator { get; }

        IThrottler Throttler { get; }

        IFileReader FileReader { get; }

        INetworkManager NetworkManager { get; }

        BackupSummary GetSummary();

        IBackupServer BackupServer { get; }

        IInfiniscaleServer InfiniscaleServer { get; }

        IEventBus Bus { get; }

        BackupType BackupType { get; }

        ScheduleTypes ScheduleType { get; }

        BackupOption BackupOption { get; }

        DateTime StartTime { get; }

        DateTime EndTime { get; }

        Account Account { get; }

        IBatcher Batcher { get; }

        IProtectRepository ProtectRepository { get; }

        /// <summary>
        /// A plain bool, kept apart from the three ICancellation sources that follow for user,
        /// application and session.
        /// </summary>
        bool IsUserCanceled { get; }

        ICancellation UserCancellation { get; }

        ICancellation AppCancellation { get; }

        ICancellation SessionCancellation { get; }
        
        /// <summary>
        /// Only Id, this token, IsReportRequired, AuthException and IsScanForInfectionEnabled are
        /// settable. Every other property here is read-only.
        /// </summary>
        CancellationToken BackupTerminationToken { get; set; }

        bool IsReportRequired { get; set; }
        
        IBackupStatistics Statistics { get; }

        IFingerprintCalculator FingerprintCalculator { get; }

        string CurrentOSUser { get; }

        string CallingProcessName { get; }

        ImageStreamSettings ImageStreamSettings { get; }

        bool IgnorePolicy { get; }

        void StopUpload();

        event EventHandler OnServiceShutDown;

        /// <summary>
        /// The method counterpart of the OnServiceShutDown event declared above.
        /// </summary>
        void ServiceShutDown();

        void ResetCancellationToken();

        Exception AuthException { get; set; }

        bool AllowUploadOverAccountSize { get; }

        bool IsScanForInfectionEnabled { get; set; }

        PolicyInfo BackupPolicy { get; }

        string GetJobName();
    }
}
