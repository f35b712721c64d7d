/*
 * Base for packages that upload a set of backup files and then commit them to the backup server.
 * Subclasses implement Upload, IsStuck and WebFailsTime. The shared part is CommitPackage, which
 * turns each CloudFileBase into a ProtectFileInfo, sends them in batches through a retried Protect
 * call, and maps each per-file result back to its local file by index. Accepted files are written
 * to the protect repository and announced with FileUploaded. Failures raise FileFailed or
 * ProtectFileFailed, and files the server wants sent again collect in ReuploadList. The server,
 * event bus, repository, file reader and cancellation are read from the session on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Ionic.Zip;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Engines;
using ICancellation = VALSAFEN.Client.Core.ICancellation;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.ImagestreamPolicy;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public abstract class CloudPackageBase : Logged<CloudPackageBase>, ICloudPackage
    {
        protected const int RequestTimeout = 600000;

        /// <summary>
        /// Filled by CheckProtectionResults and never cleared here, so it accumulates across every
        /// batch and every call on this instance.
        /// </summary>
        private readonly List<Fingerprint> _reuploadList = new List<Fingerprint>();

        /// <summary>
        /// Retry settings for the Protect call: the attempt limit, the first pause, and the factor
        /// each later pause is multiplied by.
        /// </summary>
        private readonly int _retriesLimit = ApplicationSettings.ProtectRetries;
        private readonly int _retryDelayMs = ApplicationSettings.ProtectRetriesFirstDelayMs;
        private readonly double _retryDelayMultiplier = ApplicationSettings.ProtectRetriesDelayMultiplier;

        private string _backupServerUri;

        private readonly ProtectBadInternetSimulator _badInternetSimulator = new ProtectBadInternetSimulator();

        protected CloudPackageBase(IReadOnlyCollection<DataUnit> backupsetFiles, IBackupSession session)
        {
            BackupsetFiles = Guard.AgainstNull(backupsetFiles, nameof(backupsetFiles));
            Session = Guard.AgainstNull(session, nameof(session));

            var account = session.Account;

            UserName = account.Login;
            // The login is encoded as UTF-8 and then as Base64.
            UserName64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(account.Login));
            // The package size is the sum of the local file sizes, not of the compressed uploads.
            Size = backupsetFiles.Sum(f => f.Size);

            var remoteServerUri = session.BackupServer?.ServerName;
            if (!string.IsNullOrEmpty(remoteServerUri))
            {
                _backupServerUri = remoteServerUri.StartsWith("http")
                    ? session.BackupServer.ServerName
                    : $"https://{session.BackupServer.ServerName}";
            }
        }

        protected CloudPackageBase(IReadOnlyCollection<DataUnit> backupsetFiles, IBackupSession session, IUploadCombinedStreamFactory uploadCombinedStreamFactory)
            : this(backupsetFiles, session)
        {
            UploadCombinedStreamFactory = Guard.AgainstNull(uploadCombinedStreamFactory, nameof(uploadCombinedStreamFactory));
        }

        public abstract void Upload(IEncKey encKey, CancellationToken forceCancel, ManualResetEventSlim uploadPauseEvent);

        /// <summary>
        /// Indexes restart at 0 in each batch, so the server's result index can be looked up in
        /// index2CloudFile. With batchSize 2 and five files that all have protect info, it commits
        /// batches of 2, 2 and 1, indexed 0–1, 0–1 and 0.
        /// </summary>
        public virtual void CommitPackage(IReadOnlyCollection<CloudFileBase> cloudFiles, Dictionary<CloudFileBase, ZipEntry> zips, int batchSize)
        {
            var protections = new List<ProtectFileInfo>();
            var index2CloudFile = new Dictionary<int, CloudFileBase>();

            foreach (var cloudFile in cloudFiles)
            {
                // zips is optional; when it holds an entry for the file, that entry's CRC becomes
                // the file's Crc32 before the protect info is built.
                if (zips != null && zips.TryGetValue(cloudFile, out var entry))
                {
                    cloudFile.Crc32 = entry.Crc;
                }

                var protect = cloudFile.GetProtectInfo();

                if (protect != null)
                {
                    protect.Index = protections.Count;
                    protections.Add(protect);
                    index2CloudFile[protect.Index] = cloudFile;
                }

                // Cancellation is checked only before a full batch; on cancel the method returns
                // without committing this batch or the rest. The last partial batch below is
                // committed without a check.
                if (protections.Count == batchSize)
                {
                    if (SessionCancellation.IsCanceled())
                        return;

                    CommitFiles(protections, index2CloudFile);
                    protections.Clear();
                    index2CloudFile.Clear();
                }
            }

            if (protections.Count > 0)
            {
                CommitFiles(protections, index2CloudFile);
            }
        }

        public IReadOnlyCollection<Fingerprint> ReuploadList => _reuploadList.AsReadOnly();

        private void AddToReuploadList(Fingerprint fingerprint)
        {
            _reuploadList.Add(fingerprint);
        }

        private void CommitFiles(IReadOnlyCollection<ProtectFileInfo> files, IReadOnlyDictionary<int, CloudFileBase> infosMap)
        {
            IReadOnlyCollection<ProtectFileInfoResult> results = null;

            try
            {
                // An attempt that throws WebException, including one injected by the simulator, is
                // retried after a growing pause; the handler rethrows any other exception, which
                // ends the retries at once.
                MultipliedRetry.Retry("Protecting files",
                    new MultipliedPause(_retryDelayMs, _retryDelayMultiplier, Session.SessionCancellation), _retriesLimit,
                    () =>
                    {
                        _badInternetSimulator.SimulateFail();
                        results = BackupServer.Protect(files, Session.BackupTerminationToken);
                    }, _backupServerUri, Session.BackupTerminationToken,
                    (retry, e) =>
                    {
                        if (e is WebException)
                            return true;
                        throw e;
                    }, null);
            }
            catch (Exception e)
            {
                // Once retries are used up or a non-web error occurs, a cancelled session ends
                // quietly. Otherwise every file in the batch gets a ProtectFileFailed event with
                // the same message.
                Log.Error(e);

                if (Session.SessionCancellation.IsCanceled())
                    return;

                // ProtectionFailedException carries the server's result, which is formatted into
                // the localised message; other exceptions pass on their own message.
                var error = e is ProtectionFailedException protection
                    ? string.Format(Resources.BackupServer_Protect_, protection.Result)
                    : e.Message;

                foreach (var info in infosMap.Values)
                {
                    EventBus.Event<ProtectFileFailed>()
                        .Raise(Args.FileFailed(info.LocalFile, error));
                }

                return;
            }

            var committed = new List<Fingerprint>();

            // A null result without an exception commits nothing and raises no events.
            if (results == null) return;

            CheckProtectionResults(results, infosMap, committed);

            // Only files that came back Ok and have a fingerprint are persisted, and their
            // move-to-cloud notification dates are reset by path.
            if (committed.Count > 0)
            {
                ProtectRepository.Write(committed);
                ImageStreamPolicyApplier.ResetMoveToCloudNotificationDateForFiles(committed.Select(f => f.Path).ToArray());
            }
        }

        /// <summary>
        /// Statuses other than the four handled below pass without any event.
        /// </summary>
        private void CheckProtectionResults(IEnumerable<ProtectFileInfoResult> results, IReadOnlyDictionary<int, CloudFileBase> infosMap, ICollection<Fingerprint> committed)
        {
            foreach (var result in results)
            {
                // The Dictionary indexer throws KeyNotFoundException if the server returns an
                // index that was not sent in this batch.
                var fileInfo = infosMap[result.Index];
                var localFile = fileInfo.LocalFile;

                switch (result.Status)
                {
                    case ProtectFileStatus.Ok:
                        // A baseline id returned by the server replaces the local file's ID.
                        if (result.BaselineId.HasValue)
                        {
                            localFile.ID = result.BaselineId.Value;
                        }

                        localFile.EndBackup();

                        // The fingerprint is checked after EndBackup has run; when it is null, the
                        // file is reported as failed even though the server returned Ok.
                        if (localFile.Fingerprint == null)
                        {
                            Log.Error("localFile.Fingerprint == null");
                            EventBus.Event<FileFailed>()
                                .Raise(Args.FileFailed(localFile, "File was not properly uploaded"));
                        }
                        else
                        {
                            committed.Add(localFile.Fingerprint);
                            // The event carries both the local file size and the cloud size, which
                            // is the byte count the upload wrote.
                            var args = new FileUploadedArgs(localFile.Path(), localFile.Size, localFile.ModificationTime, fileInfo.Size, localFile.IsNew);
                            EventBus.Event<FileUploaded>().Raise(args);
                        }
                        break;
                    case ProtectFileStatus.ConfirmationFailed:
                        Log.Error("Failed to confirm file [{0}]; Size=[{1}]; ModTime=[{2}]; Server response=[{3}]",
                            localFile.Path(), localFile.Size, localFile.ModificationTime, result.ErrorMessage);
                        EventBus.Event<FileFailed>()
                            .Raise(Args.FileFailed(localFile, "Failed to confirm file"));
                        break;
                    // These two statuses are not reported as failures; the fingerprint is queued
                    // in ReuploadList so the file can be sent again.
                    case ProtectFileStatus.FilesInCloudNotFailed:
                    case ProtectFileStatus.BaselineFailed:
                        Log.Warn("Server response=[{0}] message=[{1}] for [{2}]", result.Status, result.ErrorMessage,
                            localFile.Path());
                        AddToReuploadList(localFile.Fingerprint);
                        break;
                }
            }
        }

        public abstract bool IsStuck { get; }
        public abstract TimeSpan WebFailsTime { get; }

        protected IBackupServer BackupServer => Session.BackupServer;

        protected IBackupSession Session { get; }

        protected IUploadCombinedStreamFactory UploadCombinedStreamFactory { get; }

        protected IEventBus EventBus => Session.Bus;

        protected ICancellation SessionCancellation => Session.SessionCancellation;

        protected IProtectRepository ProtectRepository => Session.ProtectRepository;

        protected IFileReader FileReader => Session.FileReader;

        protected IReadOnlyCollection<DataUnit> BackupsetFiles { get; }

        protected string UserName { get; }

        protected string UserName64 { get; }

        public long Size { get; }

        public IEnumerable<DataUnit> Files => BackupsetFiles;
    }
}
