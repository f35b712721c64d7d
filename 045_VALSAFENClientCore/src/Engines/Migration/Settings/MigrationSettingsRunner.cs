/*
 * Collects two settings sets for an account: its general client settings, and its file and folder
 * selection. Each public method builds its document and hands it to SealAndSend. That method gets
 * the migration key, writes the sealed artifact only when the content changed, and sends it. Every
 * dependency is a constructor argument that falls back to a default, such as the remote policy
 * probe, the uploader, the server key request and the stored schedules. Exceptions inside the
 * public methods are logged and become Failed; the argument guards run before the try and still
 * throw.
 */
using System;
using System.Collections.Generic;
using Operations;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.BackupServer.RDSS;
using DorbeVex.Client.Library.Core.TaskScheduler;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;


namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
    /// <summary>
    /// Takes the migration settings of one account: reads them, seals them and sends them.
    /// Each settings set is taken by its own method, under the migration key that is configured now.
    /// </summary>
    public class MigrationSettingsRunner : Logged
    {
        private readonly MigrationSettingsCollector _collector;
        private readonly MigrationFilesAndFoldersCollector _filesAndFolders;
        private readonly Func<Account, MigrationPolicyPresence> _policy;
        private readonly MigrationArtifactPackager _packager;
        /// <summary>
        /// The delegate takes account, artifact kind, artifact path, device, fingerprint and key,
        /// in that order.
        /// </summary>
        private readonly Func<Account, MigrationArtifactKind, string, MigrationDevice, string, MigrationKey, MigrationSendResult> _send;
        private readonly Func<Account, MigrationKey> _key;
        /// <summary>
        /// All arguments are optional, and each null takes a default; mayKeepWorking is used only
        /// by the default send.
        /// </summary>
        private readonly Func<Account, IReadOnlyCollection<ScheduleTask>> _schedules; public MigrationSettingsRunner(
            MigrationSettingsCollector collector = null,
            MigrationFilesAndFoldersCollector filesAndFolders = null,
            Func<Account, MigrationPolicyPresence> policy = null,
            MigrationArtifactPackager packager = null,
            Func<Account, MigrationArtifactKind, string, MigrationDevice, string, MigrationKey, MigrationSendResult> send = null,
            Func<Account, MigrationKey> key = null,
            Func<Account, IReadOnlyCollection<ScheduleTask>> schedules = null,
            Func<bool> mayKeepWorking = null)
        {
            var collector_source = collector;
            if (collector_source == null) collector_source = new MigrationSettingsCollector();
            _collector = collector_source;
            _filesAndFolders = filesAndFolders ?? new MigrationFilesAndFoldersCollector();
            _policy = policy ?? (account => new MigrationRemotePolicyProbe(account).Ask());
            _packager = packager ?? new MigrationArtifactPackager();
            // The default send goes through MigrationGiveWay.Offer with mayKeepWorking; when a
            // send delegate is supplied, mayKeepWorking has no effect.
            _send = send ?? ((account, kind, path, device, fingerprint, migrationKey) =>
                MigrationGiveWay.Offer(mayKeepWorking, cancel => new MigrationArtifactUploader().SendIfDue(account, kind, path, device, fingerprint, migrationKey, cancel)));
            // The default key is asked from the server on every call, with the token and refresh
            // passed as delegates.
            _key = key ?? (account => account.InfiniscaleServer.GetMigrationKey(() => account.AuthToken, () => account.RefreshInformation(), default));
            // The default ignores the account and loads every schedule task.
            _schedules = schedules ?? (account => BackupScheduler.LoadAllScheduleTasks());
        }

        /// <summary>
        /// Shared by both collections; it maps key, write and send results to one outcome.
        /// </summary>
        private MigrationSettingsOutcome SealAndSend<TDocument>(
            Account account,
            MigrationDevice device,
            MigrationArtifactKind kind,
            string artifactPath,
            string documentName,
            TDocument document,
            Operation op) where TDocument : class, IMigrationSettingsDocument
        {
            // No key to seal with: the document is not written.
            var migrationKey = _key(account);

            // A null key stops the process before anything is written.
            if (migrationKey == null)
            {
                op.Warn("No migration key is configured; the settings are not collected.");
                return MigrationSettingsOutcome.Failed;
            }

            // A null fingerprint means the sealed content did not change, so nothing is sent and
            // the result is Unchanged.
            var fingerprint = MigrationSettingsArtifact.WriteIfChanged(_packager, artifactPath, documentName, document, migrationKey);

            if (fingerprint == null)
            {
                return MigrationSettingsOutcome.Unchanged;
            }

            var send = _send(account, kind, artifactPath, device, fingerprint, migrationKey);

            // AlreadySettled, Sent and Unconfirmed all count as Written; any other send outcome is
            // logged and gives Failed.
            if (send.Outcome == MigrationSendOutcome.AlreadySettled || send.Outcome == MigrationSendOutcome.Sent || send.Outcome == MigrationSendOutcome.Unconfirmed)
            {
                return MigrationSettingsOutcome.Written;
            }

            op.Warn("The settings were collected but not delivered: [{0}]", send.Outcome);

            return MigrationSettingsOutcome.Failed;
        }

        /// <summary>Reads the client settings of the account and sends them.</summary>
        public MigrationSettingsOutcome Collect(Account account, string systemName, Guid installationId)
        {
            Guard.AgainstNull(account, nameof(account));
            Guard.AgainstNullOrEmpty(systemName, nameof(systemName));

            using (var op = this.Operation())
            {
                try
                {
                    // Schedules are loaded on each call, so the document reflects the current
                    // tasks.
                    var settings = _collector.Collect(account.Login, systemName, account, account.Settings, _schedules(account));
                    var outcome = SealAndSend(
                        account,
                        MigrationDevice.Current(installationId, systemName),
                        MigrationArtifactKind.SettingsGeneral,
                        MigrationSettingsLocation.GeneralArtifactPathFor(account.Login),
                        MigrationSettingsLocation.GeneralDocumentName,
                        settings,
                        op);

                    // Only a Written outcome is logged at info level; Unchanged stays silent.
                    if (outcome == MigrationSettingsOutcome.Written)
                    {
                        op.Info("The client settings changed and were collected for the migration");
                    }

                    return outcome;
                }
                catch (Exception e)
                {
                    op.Error(e, "Failed to collect the client settings");

                    return MigrationSettingsOutcome.Failed;
                }
            }
        }

        /// <summary>
        /// Reads the file and folder selection of the account and sends it. A selection that a remote policy
        /// administers is not collected.
        /// </summary>
        public MigrationSettingsOutcome CollectFilesAndFolders(Account account, string systemName, Guid installationId)
        {
            Guard.AgainstNull(account, nameof(account));
            Guard.AgainstNullOrEmpty(systemName, nameof(systemName));

            using (var op = this.Operation())
            {
                try
                {
                    // Present gives NothingToCollect and Unknown gives Failed; any other value
                    // goes on and is recorded in the document.
                    var policy = _policy(account);
                    switch (policy)
                    {
                        case MigrationPolicyPresence.Present:
                            op.Debug("The account is under a remote policy; its selection is not collected");
                            return MigrationSettingsOutcome.NothingToCollect;

                        case MigrationPolicyPresence.Unknown:
                            op.Warn("Whether the account is under a remote policy could not be established");
                            return MigrationSettingsOutcome.Failed;
                    }

                    var settings = _filesAndFolders.Collect(account.Login, systemName, policy);
                    var outcome = SealAndSend(
                        account,
                        MigrationDevice.Current(installationId, systemName),
                        MigrationArtifactKind.SettingsFilesAndFolders,
                        MigrationSettingsLocation.FilesAndFoldersArtifactPathFor(account.Login),
                        MigrationSettingsLocation.FilesAndFoldersDocumentName,
                        settings,
                        op);

                    if (outcome == MigrationSettingsOutcome.Written)
                    {
                        op.Info("The file and folder settings changed and were collected for the migration");
                    }

                    return outcome;
                }
                catch (Exception e)
                {
                    op.Error(e, "Failed to collect the file and folder settings");

                    return MigrationSettingsOutcome.Failed;
                }
            }
        }
    }
}
