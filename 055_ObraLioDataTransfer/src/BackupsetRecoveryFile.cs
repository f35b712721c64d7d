/*
 * Wraps one file from a source account's recovery catalog as a backup-set file, so that a backup
 * run can read the file's content straight from the source server. The first use of RecoveryRecord
 * asks the server for this file's recovery metadata once and caches it. OpenRead uses that record
 * to build the download path, chooses the AES key size from the server file name, and starts a
 * background download that decrypts as it goes. It returns once the download has a stream.
 * EndBackup then releases the decryptor and the task, so it belongs after OpenRead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Web;
using DorbeVex.Client.Library.Core.Recovery;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Recovery;
using System.Threading;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.Threading;

namespace ObraLio.DataTransfer
{
    public class BackupsetRecoveryFile : BackupsetFile
    {
        private readonly RecoveryFile recoveryFile;
        private readonly Account account;
        private readonly IWebBinding binding;
        /// <summary>
        /// Set by each OpenRead and given to the background download, so EndBackup must not dispose
        /// it while that download still runs.
        /// </summary>
        private System.Security.Cryptography.ICryptoTransform decryptor;

        private TransferRecoveryContext context;
        private TransferRecoveryProcessor processor;

        /// <summary>
        /// Cached server metadata, filled on the first read of RecoveryRecord and reused by
        /// OpenRead and ServerFilenameWithoutExtension.
        /// </summary>
        private VALSAFEN.Contracts.BackupServer.RDSS.Recovery recovery;
        private string serverFilenameWithoutExtension;
        /// <summary>
        /// Kept so that EndBackup can tell whether the download is still running and can dispose
        /// it.
        /// </summary>
        private Task downloadTask;

        /// <summary>
        /// The relative path drops everything up to and including the first backslash; a path with
        /// no backslash gives IndexOf -1, so the whole path is kept. The recovery tree joins names with
        /// backslashes, which become this machine's separator, so the copy keeps its folders.
        /// </summary>
        public BackupsetRecoveryFile(RecoveryFile recoveryFile, Account account, IWebBinding binding)
            : base(recoveryFile.Path().Substring(recoveryFile.Path().IndexOf("\\", StringComparison.Ordinal) + 1).Replace('\\', System.IO.Path.DirectorySeparatorChar), recoveryFile.Size, recoveryFile.ModificationTimeUtc())
        {
            Guard.AgainstNull(recoveryFile, "recoveryFile");
            Guard.AgainstNull(account, "account");
            Guard.AgainstNull(binding, "binding");

            this.recoveryFile = recoveryFile;
            this.account = account;
            this.binding = binding;

            // The context and processor each describe this single file, with its catalog size as
            // the total.
            context = new TransferRecoveryContext(recoveryFile, account, recoveryFile.Size);
            processor = new TransferRecoveryProcessor(context);
        }

        /// <exception cref="AuthException"></exception>
        /// <exception cref="OperationCanceledException"></exception>
        /// <exception cref="ConnectException"></exception>
        /// <exception cref="WebServiceException"></exception>
        /// <exception cref="TooManyRecoveriesException"></exception>
        private VALSAFEN.Contracts.BackupServer.RDSS.Recovery RecoveryRecord
        {
            get
            {
                // The server is asked only once per instance, for the single FileIDAndDeltaID of
                // the file's current version.
                if (recovery == null)
                {
                    var recoveries = new RecoverServer(new CredentialsProvider(account), binding).GetMetadataAboutFilesToRecover(new [] { recoveryFile.CurrentVersion.FileIDAndDeltaID }, CancellationToken.None);
                    // Any count other than one, whether zero or two, throws
                    // TooManyRecoveriesException and leaves the cache empty, so the next access
                    // asks the server again.
                    if (recoveries.Length != 1)
                    {
                        throw new TooManyRecoveriesException();
                    }

                    recovery = recoveries[0];
                }

                return recovery;
            }
        }

        public override bool CanOpen()
        {
            // Always true; whether a stream can actually be had is only found out when OpenRead
            // runs.
            return true;
        }

        public override Stream OpenRead()
        {
            // Only the first AdditionalInfo entry is used; its VListPK and DeltaPK become query
            // values, so 5 and 7 give "<DownLoadPath>?rand2=5&rand3=7".
            var recoveryInfo = RecoveryRecord.AdditionalInfo[0];
            var path = string.Format("{0}?rand2={1}&rand3={2}", RecoveryRecord.DownLoadPath, recoveryInfo.VListPK, recoveryInfo.DeltaPK);

            var cryptor = Cryptor.NewAes256();
            // The match ignores case, so a name ending in ".ZIP.XCEEDENC" also switches to
            // AES-128; any other name keeps AES-256.
            if (recoveryInfo.ServerFileName.EndsWith(".zip.xceedenc", StringComparison.OrdinalIgnoreCase))
            {
                cryptor = Cryptor.NewAes128();
            }

            var key = new RemoteEncKey(account.BackupServer);
            // The secret comes from the source account's BackupServer, which TransferManager.Init
            // sets, and the fetch cannot be cancelled.
            decryptor = cryptor.GetDecryptor(key.GetSecret(CancellationToken.None));
            var agent = new DownloadDecryptStreamAgent(path, binding);
            
            // The download runs off the calling thread on a new scheduler with a concurrency level
            // of 2, while this thread waits below for the stream.
            downloadTask = Task.Factory.StartNew(() => agent.Download(decryptor), CancellationToken.None, TaskCreationOptions.None, new LimitedConcurrencyLevelTaskScheduler(2));
            // Busy-waits until the agent publishes its stream; if the download ends before that,
            // its error is rethrown here.
            while (agent.CurrentStream == null)
            {
                if (downloadTask.IsCompleted && agent.CurrentStream == null)
                {
                    // Wait rethrows the download's fault wrapped in an AggregateException; only a
                    // task that finished without error reaches the IOException.
                    downloadTask.Wait();
                    throw new IOException("The download ended without providing a stream.");
                }

                Thread.Sleep(100);
            }

            return agent.CurrentStream;
        }

        /// <summary>
        /// Releases the decryptor and the download task before the base class finishes the backup,
        /// or once a still running download ends; each is nulled so a second call does nothing.
        /// </summary>
        public override void EndBackup()
        {
            // A running download takes over disposal in a continuation that owns its own reference
            // to the decryptor, and the fields are cleared so the blocks below skip it.
            if (downloadTask != null && !downloadTask.IsCompleted)
            {
                var runningDecryptor = decryptor;
                downloadTask.ContinueWith(t =>
                {
                    if (runningDecryptor != null) runningDecryptor.Dispose();
                    t.Dispose();
                });
                decryptor = null;
                downloadTask = null;
            }
            // Reached when the download has already finished, or when OpenRead was never called
            // and both fields are still null.
            if (decryptor != null)
            {
                decryptor.Dispose();
                decryptor = null;
            }

            if (downloadTask != null)
            {
                downloadTask.Dispose();
                downloadTask = null;
            }
            
            base.EndBackup();
        }

        public override string ServerFilenameWithoutExtension
        {
            get
            {
                // The name is worked out once, and only when at least one AdditionalInfo entry
                // exists; otherwise null is returned.
                if (string.IsNullOrEmpty(serverFilenameWithoutExtension) && RecoveryRecord.AdditionalInfo.Length > 0)
                {
                    var recoveryInfo = RecoveryRecord.AdditionalInfo[0];
                    // Both suffixes are stripped as written, so "abc.zip.aes256" gives "abc" and
                    // "abc.zip.xceedenc" also gives "abc".
                    serverFilenameWithoutExtension = recoveryInfo.ServerFileName.Replace(".zip.xceedenc", "").Replace(".zip.aes256", "");
                }

                return serverFilenameWithoutExtension;
            }
        }
    }
}
