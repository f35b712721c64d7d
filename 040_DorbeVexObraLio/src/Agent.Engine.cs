using System;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio.Transfer;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.BackupPerforming;
using VALSAFEN.Client.Core.Engines.Backup.BareMetal;
using VALSAFEN.Client.Core.Engines.Backup.FileFolder;
using VALSAFEN.Client.Core.Engines.Backup.MSExchange;
using VALSAFEN.Client.Core.Engines.Backup.MSSql;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;
using VALSAFEN.Client.Core.Engines.Migration;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools.Throttling;

namespace DorbeVex.ObraLio
{
    /// <summary>
    /// The engine behind the agent's queue: a files-and-folders request (online, the SDK's manual online, live protect,
    /// image stream or backup policy) of a signed-in account is run by 045's FileBackupPerformer over an
    /// OnlineBackupSession on the agent event bus, so the engine's events reach the monitors; an Exchange or SQL Server
    /// request is run the same way by 045's MSExchangeBackupPerformer or MSSqlBackupPerformer, a bare-metal request by
    /// 045's BaremetalBackupManager with the account's bare-metal settings from the server. The session is disposed
    /// when the run ends, which writes its reports. A migration snapshot request is run by 045's MigrationPass, which
    /// gives way once other work waits in the queue. Other backup types have no engine here.
    /// </summary>
    public partial class Agent
    {
        // The gate keeps what was handed over for the agent's lifetime.
        private readonly MigrationCollectionGate _migrationGate = new MigrationCollectionGate();

        partial void CreatePerformer(Request request, ICancellation cancellation, ref IBackupPerformer performer)
        {
            if (MigrationSnapshotRequest.IsSnapshot(request))
            {
                var pass = new MigrationPass(() => !cancellation.IsCanceled() && !HasWorkToGiveWayTo(), gate: _migrationGate);
                var snapshotAccount = new AccountRepository(DB.Config()).Load(request.Credo.Login);
                performer = new ActionPerformer(() => pass.Run(snapshotAccount, Environment.MachineName, Config.Instance.InstallationId));
                return;
            }

            var type = request.Type.FinalBackupType();
            if (_crossHostContext == null || (type != BackupType.Online && type != BackupType.LiveProtect && type != BackupType.ImageStream && type != BackupType.Exchange && type != BackupType.MsSql && type != BackupType.BareMetal))
                return;
            // The SDK's manual online backup is the online file backup, which the session's option and the server's
            // backup type read under Online.
            if (request.Type.HasFlag(BackupType.ManualOnline))
                request.Type |= BackupType.Online;

            var account = new AccountRepository(DB.Config()).Load(request.Credo.Login);
            // The stored account holds none of the server's answers (storage type, token, servers): they are asked
            // again, as the SDK's sign-in does, so that the account's storage type picks its cloud plug-in.
            account.RefreshInformation();
            var speed = new InstantSpeedCalculator(_eventBus);
            var session = new OnlineBackupSession(
                account,
                request,
                new ExponentialGrowthBatcher(),
                cancellation,
                _eventBus,
                new ProtectRepository(DB.ProtectSync()),
                new BackupStatisticsFactory().Create(request.Type, _eventBus, false),
                speed,
                new Throttler(speed, account.Settings),
                request.BackupSessionId);
            var engine = type == BackupType.Exchange
                ? (IBackupPerformer)new MSExchangeBackupPerformer(session)
                : type == BackupType.MsSql
                ? new MSSqlBackupPerformer(session)
                : type == BackupType.BareMetal
                ? new ActionPerformer(() => new BaremetalBackupManager(session).RunBackup(new BareMetalStorageUnit
                {
                    Settings = account.InfiniscaleServer.GetBareMetalSettings(() => account.AuthToken, () => account.RefreshInformation())
                }))
                : new FileBackupPerformer(session, _crossHostContext, BackupPolicyRepository.Create(session), null);
            performer = new SessionPerformer(session, engine);
        }

        private bool HasWorkToGiveWayTo()
        {
            lock (_sync)
                return MigrationSnapshotRequest.HasWorkToGiveWayTo(_queue.ToArray());
        }

        private sealed class ActionPerformer : IBackupPerformer
        {
            private readonly Action _run;

            public ActionPerformer(Action run)
            {
                _run = run;
            }

            public void RunBackup() => _run();
        }

        /// <summary>
        /// Runs the engine over its session and disposes the session when the run ends, which writes the run's
        /// reports (CSV file, e-mail) and saves the account's last backup time.
        /// </summary>
        internal sealed class SessionPerformer : IBackupPerformer
        {
            private readonly OnlineBackupSession _session;

            public SessionPerformer(OnlineBackupSession session, IBackupPerformer engine)
            {
                _session = session;
                Engine = engine;
            }

            public IBackupPerformer Engine { get; }

            public void RunBackup()
            {
                using (_session)
                    Engine.RunBackup();
            }
        }
    }
}
