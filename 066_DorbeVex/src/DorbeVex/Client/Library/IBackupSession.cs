using System;
using System.Threading;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Web;
using DorbeVex.Client.Library.Core.Backup.Statistics;
using DorbeVex.Client.Library.Core.Throttling;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Hints;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Contracts.Pelnotia.Policy;
using VALSAFEN.Contracts.Pelnotia.ImageStream;

namespace DorbeVex.Client.Library
{
    /// <summary>
    /// Per-run state for one backup. Disposing it ends the session.
    /// </summary>
    public interface IBackupSession : IDisposable
    {
        string Id { get; set; }

        Guid BackupSessionId { get; }

        string Name();

        /// <summary>
        /// Both take the time to check against as a parameter instead of reading the clock, so
        /// callers can pass a fixed time.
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

        DorbeVex.Client.Library.Core.User.Account Account { get; }

        /// <summary>
        /// The batcher sets the upload chunk size for this session. Packet size and failure counts
        /// belong to the session.
        /// </summary>
        IBatcher Batcher { get; }

        IProtectRepository ProtectRepository { get; }
        bool IsUserCanceled { get; }
        /// <summary>
        /// Three separate cancellation sources: the user, the application, and this session.
        /// </summary>
        ICancellation UserCancellation { get; }
        ICancellation AppCancellation { get; }
        ICancellation SessionCancellation { get; }
        /// <summary>
        /// Has a setter, and ResetCancellationToken replaces it, so callers should read it again
        /// rather than keep a copy.
        /// </summary>
        CancellationToken BackupTerminationToken { get; set; }

        /// <summary>
        /// Shows if session statistics has an errors to report or no. 
        /// If set to false, errors won't be reported 
        /// </summary>
        bool IsReportRequired { get; set; }

        /// <summary>
        /// Gets the statistics
        /// </summary>
        IBackupStatistics Statistics { get; }
        IFingerprintCalculator FingerprintCalculator { get; }
        string CurrentOSUser { get; }
        string CallingProcessName { get; }
        ImageStreamSettings ImageStreamSettings { get; }
        /// <summary>
        /// When true, the backup policy is not applied to this session.
        /// </summary>
        bool IgnorePolicy { get; }

        /// <summary>
        /// Sets the upload flag to false
        /// </summary>
        void StopUpload();

        /// <summary>
        /// The event is raised whenever agent service is shutting down
        /// </summary>
        event EventHandler OnServiceShutDown;

        /// <summary>
        /// This method has to be called to notify subscribers about service shut down
        /// </summary>
        void ServiceShutDown();

        /// <summary>
        /// Resets BackupTerminationToken
        /// </summary>
        void ResetCancellationToken();

        /// <summary>
        /// The exception raised by the backup1 stage and must be passed to the backup2 stage transparently.
        /// </summary>
        Exception AuthException { get; set; }

        /// <summary>
        /// Get flag for upload regardless of account size
        /// </summary>
        bool AllowUploadOverAccountSize { get; }
        bool IsScanForInfectionEnabled { get; set; }

        PolicyInfo BackupPolicy { get; }
        /// <summary>
        /// Separate from Name(); the two may return different text.
        /// </summary>
        string GetJobName();
    }
}
