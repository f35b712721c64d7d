/*
 * Runs one migration pass for an account: clears old artifacts, refreshes the account, decides
 * from its server-enabled features whether it is in the migration plan, then collects the snapshot
 * diff, collects settings and uploads the snapshot as needed. Each step is a constructor delegate
 * with a default that does the real work, so any of them can be replaced. An optional
 * MigrationCollectionGate skips parts still fresh and is marked after settings succeed or a
 * snapshot is found delivered. A MigrationSnapshotReport is filled in on every path and sent when
 * reportable, and a failure to send it is only logged.
 */
using System;
using Operations;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Migration.Settings;
using VALSAFEN.Client.Core.Engines.Recovery.CM;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer.RDSS;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    public class MigrationPass : Operations.Logger.Logged
    {
        private readonly Action<Account> _refreshAccount;
        private readonly Action<Account> _bindToBackupServer;
        private readonly Func<Account, string, MigrationCollectionResult> _collectDiff;
        private readonly Func<Account, string, Guid, bool> _collectSettings;
        private readonly Func<Account, string, Guid, MigrationSendResult> _send;
        private readonly Action<Account, string, MigrationSnapshotReport> _report;
        private readonly MigrationCollectionGate _gate;
        private readonly Func<string, DateTime?> _snapshotDeliveredUtc;

        public MigrationPass(
            Func<bool> mayKeepWorking = null,
            Action<Account> refreshAccount = null,
            Action<Account> bindToBackupServer = null,
            Func<Account, string, MigrationCollectionResult> collectDiff = null,
            Func<Account, string, Guid, bool> collectSettings = null,
            Func<Account, string, Guid, MigrationSendResult> send = null,
            Action<Account, string, MigrationSnapshotReport> report = null,
            MigrationCollectionGate gate = null,
            Func<string, DateTime?> snapshotDeliveredUtc = null)
        {
            _gate = gate;
            // By default the delivery moment is read from the upload marker beside the login's
            // diff artifact, giving null when there is no marker.
            _snapshotDeliveredUtc = snapshotDeliveredUtc ?? (login => MigrationUploadMarker.TryRead(MigrationDiffLocation.ArtifactPathFor(login))?.CollectedUtc);
            _refreshAccount = refreshAccount ?? (account => account.RefreshInformation(false));
            _bindToBackupServer = bindToBackupServer ?? BindToBackupServer;
            // The default delegates capture mayKeepWorking, so the diff runner, the settings
            // runner and the upload all stop on the same signal.
            _collectDiff = collectDiff ?? ((account, systemName) => new MigrationDiffRunner(mayKeepWorking: mayKeepWorking).RunIfDue(account, systemName));
            _collectSettings = collectSettings ?? ((account, systemName, installationId) => CollectSettings(account, systemName, installationId, mayKeepWorking));
            _send = send ?? ((account, systemName, installationId) => Send(account, systemName, installationId, mayKeepWorking));
            _report = report ?? SendReport;
        }

        public MigrationPlanAnswer Run(Account account, string systemName, Guid installationId)
        {
            Guard.AgainstNull(account, nameof(account));
            Guard.AgainstNullOrEmpty(systemName, nameof(systemName));

            var report = new MigrationSnapshotReport();
            // Starts as CouldNotAsk so that a failure before the plan is known returns that value.
            var answer = MigrationPlanAnswer.CouldNotAsk;

            using (var op = this.Operation())
            {
                try
                {
                    // Cleanup runs before the refresh and the plan check, so it happens even for
                    // an account that has left the plan.
                    RemoveWhatTheAccountsUsedToShare(op);

                    RemoveWhatIsNoLongerCollected(account, op);

                    // Features are read after this refresh, so the plan decision uses what the
                    // server says now.
                    _refreshAccount(account);

                    answer = TakesPart(account) ? MigrationPlanAnswer.InPlan : MigrationPlanAnswer.NotInPlan;

                    if (answer == MigrationPlanAnswer.NotInPlan)
                    {
                        // Returns before binding or collecting anything; the finally block still
                        // decides whether to report.
                        report.NotInPlan = true;
                        return answer;
                    }

                    var features = account.EnabledFeatures;

                    // Binding comes before any collection so that collection and upload reach the
                    // account's current backup server.
                    _bindToBackupServer(account);

                    // Worked out once and reused for both the collection result and the upload, so
                    // a snapshot skipped as fresh is also not sent.
                    var snapshotHandedOver = features.MigrationSnapshot
                        && IsHandedOver(account, MigrationPart.Snapshot, op);

                    // Feature off gives SnapshotOff, a fresh gate record gives StillGood, and only
                    // otherwise is the diff collected through _collectDiff.
                    report.Collection = !features.MigrationSnapshot
                        ? MigrationCollectionResult.SnapshotOff()
                        : snapshotHandedOver
                            ? MigrationCollectionResult.StillGood()
                            : _collectDiff(account, systemName);

                    // Short-circuit order matters: settings are collected only when the feature is
                    // on and not held as fresh, and the gate is marked with the current time only
                    // when collection reports success.
                    if (features.MigrationSettings
                        && !IsHandedOver(account, MigrationPart.Settings, op)
                        && _collectSettings(account, systemName, installationId))
                    {
                        _gate?.MarkNow(account.Login, MigrationPart.Settings);
                    }

                    if (features.MigrationSnapshot && !snapshotHandedOver)
                    {
                        // The upload runs after settings collection, whatever result the diff
                        // collection gave.
                        report.Send = _send(account, systemName, installationId);

                        // The gate is marked with the delivery moment from the marker rather than
                        // the current time, so freshness counts from when the snapshot reached the
                        // server; with no marker nothing is marked and the next pass tries again.
                        RecordSnapshotIfDealtWith(account.Login);
                    }

                    return answer;
                }
                catch (Exception ex)
                {
                    op.Error(ex, "The migration pass for the account [{0}] failed", account.Login);
                    report.Failure = ex.Message;
                    // Worked out again from the features as they now stand, which are the values
                    // from before the refresh if the refresh itself threw.
                    report.NotInPlan = !TakesPart(account);
                    return answer;
                }
                finally
                {
                    // Runs on every exit, including the early NotInPlan return and after an
                    // exception.
                    if (report.Reportable)
                    {
                        Report(account, systemName, report, op);
                    }
                }
            }
        }

        private static bool TakesPart(Account account)
        {
            var features = account.EnabledFeatures;
            return features.MigrationSnapshot || features.MigrationSettings;
        }

        private bool IsHandedOver(Account account, MigrationPart part, Operations.Operation op)
        {
            // Without a gate nothing counts as handed over, so every pass collects every enabled
            // part.
            if (_gate == null || !_gate.IsFresh(account.Login, part))
            {
                return false;
            }

            op.Info(part == MigrationPart.Snapshot
                    ? "The snapshot for the account [{0}] was handed over at {1:u} and is not collected again before {2:u}"
                    : "The settings for the account [{0}] were collected at {1:u} and are not collected again before {2:u}",
                account.Login, _gate.CollectedUtc(account.Login, part), _gate.GoodUntilUtc(account.Login, part));

            return true;
        }

        private void RecordSnapshotIfDealtWith(string login)
        {
            if (_gate == null)
            {
                return;
            }

            var delivered = _snapshotDeliveredUtc(login);
            if (delivered != null)
            {
                _gate.Mark(login, MigrationPart.Snapshot, delivered.Value);
            }
        }

        private void Report(Account account, string systemName, MigrationSnapshotReport report, Operations.Operation op)
        {
            try
            {
                // Errors while reporting are logged as warnings and swallowed, so they never
                // change the answer of Run.
                _report(account, systemName, report);
            }
            catch (Exception ex)
            {
                op.Warn("Could not report the migration pass of the account [{0}]: {1}", account.Login, ex.Message);
            }
        }

        private static void RemoveWhatTheAccountsUsedToShare(Operations.Operation op)
        {
            var removed = MigrationDiffLocation.RemoveSharedLeftovers();
            if (removed.Count > 0)
            {
                op.Info("Removed {0} artifact(s) left by a version that shared them between accounts: {1}", removed.Count, string.Join(", ", removed));
            }
        }

        private static void RemoveWhatIsNoLongerCollected(Account account, Operations.Operation op)
        {
            var removed = MigrationDiffLocation.RemoveWithdrawnArtifactsFor(account.Login);
            if (removed.Count > 0)
            {
                op.Info("Removed {0} artifact(s) of a collection this version no longer performs: {1}", removed.Count, string.Join(", ", removed));
            }
        }

        private static void BindToBackupServer(Account account)
        {
            // With no server name nothing is rebound, and a binding already on the same server,
            // compared without regard to case, is kept.
            var serverName = account.CurrentBackupServerName;
            if (string.IsNullOrEmpty(serverName))
            {
                return;
            }

            if (string.Equals(WS.Binding?.BackupServerName, serverName, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Sets up the web layer for the new backup and upload servers, then resets the
            // account's servers.
            Bootstrapper.SetupWeb(serverName, account.CurrentUploadServerName, account.Settings.EnableSSL);
            account.ResetServers();
        }

        private static bool CollectSettings(Account account, string systemName, Guid installationId, Func<bool> mayKeepWorking)
        {
            var runner = new MigrationSettingsRunner(mayKeepWorking: mayKeepWorking);

            // Both categories are always attempted, even when the first fails; only a Failed
            // outcome counts against success.
            var general = runner.Collect(account, systemName, installationId);
            var filesAndFolders = runner.CollectFilesAndFolders(account, systemName, installationId);

            return general != MigrationSettingsOutcome.Failed && filesAndFolders != MigrationSettingsOutcome.Failed;
        }

        private static MigrationSendResult Send(Account account, string systemName, Guid installationId, Func<bool> mayKeepWorking)
        {
            // MigrationGiveWay skips or cancels the upload when work may no longer go on and turns
            // that into a GaveWay result instead of an exception.
            return MigrationGiveWay.Offer(mayKeepWorking, cancel =>
                new MigrationArtifactUploader().SendIfDue(
                    account,
                    MigrationArtifactKind.Snapshot,
                    MigrationDiffLocation.ArtifactPathFor(account.Login),
                    MigrationDevice.Current(installationId, systemName),
                    cancel: cancel));
        }

        private static void SendReport(Account account, string systemName, MigrationSnapshotReport report)
        {
            new CentralManagementEventSender(account).SendMigrationSnapshotEvent(systemName, report);
        }
    }
}
