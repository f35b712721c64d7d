/*
 * Restores one backed-up file version to its destination on disk. Recover reports the start and
 * then runs Process in a loop that retries only on malformed-version errors, sleeping for a
 * growing interval between tries. Process resolves the destination path and prepares a base file.
 * That file comes from the local backup when the latest version is wanted and the backup works;
 * otherwise the base archive is downloaded, decrypted and unpacked. A delta may then be applied
 * before the result is moved into place. Progress, operation text and outcome go to the shared
 * RecoveryProcessor, whose session supplies the context, cancellation, key, local backup manager
 * and override resolver.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Operations;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.DB.LocalBackup;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Recovery;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer.RDSS;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.Client.Library.Core.LocalBackup;
using DorbeVex.Client.Library.Core.Recovery.Exceptions;
using DorbeVex.Client.Library.Pinvoke;
using DorbeVex.Common;
using VALSAFEN.Client.Core.Engines.Recovery;
using global::Operations.Logger;
using Path = Alphaleonis.Win32.Filesystem.Path;
using File = Alphaleonis.Win32.Filesystem.File;


namespace DorbeVex.Client.Library.Core.Recovery
{
    public class RecoveryFileVersionProcessor : Logged
    {
        /// <summary>
        /// Static, so setting RetryTimeout changes the first wait of every later Recover call on
        /// every instance.
        /// </summary>
        private static TimeSpan _retryTimeout = TimeSpan.FromMinutes(1);
        public static TimeSpan RetryTimeout
        {
            get { return _retryTimeout; }
            set { _retryTimeout = value; }
        }
        public bool IsLatestVersion { get; }
        /// <summary>
        /// Both temp paths are fresh GUID names in the context temp directory; Process deletes them
        /// in its finally block whether it succeeds or fails.
        /// </summary>
        private readonly string tempFilePath;
        private readonly string deltaFilePath;
        /// <summary>
        /// Read through the session on each access, so it only works once RecoveryProcessor is set.
        /// </summary>
        public IRecoveryContext Context
        {
            get { return RecoveryProcessor.RecoverySession.RecoveryContext; }
        }
        public IRecoveryWebFileBatchProcessor RecoveryProcessor { get; }
        public DataUnitVersion Version { get; }
        public VALSAFEN.Contracts.BackupServer.RDSS.Recovery RecoveryData { get; }

        /// <summary>
        /// With the default one-minute timeout, Process runs at most seven times with six sleeps
        /// between them: 1, 1.5, 2.25, 3.375, 5.0625 and 7.59375 minutes, each wait multiplied by
        /// RetriesLimitProgress.
        /// </summary>
        public const int RetriesLimit = 7;
        public const double RetriesLimitProgress = 1.5;

        /// <summary>
        /// Unique token that the file name resolver embeds in the final path; CalcFinalFilePath
        /// later removes it or replaces it with a version suffix.
        /// </summary>
        private readonly string operationId = Guid.NewGuid().ToString();

        public RecoveryFileVersionProcessor(DataUnitVersion version, string fileName, bool isLatestVersion,
            VALSAFEN.Contracts.BackupServer.RDSS.Recovery recoveryData, IRecoveryWebFileBatchProcessor recoveryProcessor)
        {
            Version = Guard.AgainstNull(version, "version");
            FileName = Guard.AgainstNullOrEmpty(fileName, "fileName");
            IsLatestVersion = isLatestVersion;
            RecoveryData = Guard.AgainstNull(recoveryData, "recoveryData");
            RecoveryProcessor = Guard.AgainstNull(recoveryProcessor, "recoveryProcessor");

            // Context resolves through RecoveryProcessor, so this must follow the
            // RecoveryProcessor assignment above.
            tempFilePath = Path.Combine(Context.TempDirectory, Guid.NewGuid().ToString());
            deltaFilePath = Path.Combine(Context.TempDirectory, Guid.NewGuid().ToString());
        }

        public CancellationToken Cancellation
        {
            get { return RecoveryProcessor.RecoverySession.Cancellation; }
        }

        #region RecoveryData

        private string GetUncompressDirectoryPath()
        {
            return RecoveryProcessor.UncompressDirectoryPath;
        }

        private string GetFileName()
        {
            return RecoveryData.FileName;
        }

        private string GetVSystemName()
        {
            return RecoveryData.VSystemName;
        }

        private long GetFileSize()
        {
            return Version.Size;
        }

        protected string DownloadPath
        {
            get { return RecoveryData.DownLoadPath; }
        }

        #endregion

        public string FileName { get; set; }

        public void Recover()
        {
            var log = OperationOrLog;
            var cloudFileName = Path.GetFileName(GetFileName());
            // If the UI name differs from the last segment of the cloud name, only that segment is
            // replaced and the cloud directory is kept. For example, cloud "docs\a.txt" with UI
            // name "b.txt" becomes "docs\b.txt", and every later GetFileName call returns the new
            // path.
            if (FileName != cloudFileName)
            {
                log.Info("Change cloud file name '{0}' to ui '{1}'", GetFileName(), FileName);
                RecoveryData.FileName = Path.Combine(Path.GetDirectoryName(GetFileName()), FileName);
            }

            RecoveryProcessor.OnFileStarted(GetVSystemName(), GetFileName(), GetFileSize());

            // Cancellation is checked once before the first attempt.
            Cancellation.ThrowIfCancellationRequested();
            int tryCount = 0;
            TimeSpan retryWait = RetryTimeout;
            while (true)
            {
                try
                {
                    Process();
                    break;
                }
                catch (FileVersionIsMalformedException exception)
                {
                    tryCount++;
                    // On the seventh failure the last exception propagates; exception types other
                    // than FileVersionIsMalformedException leave the loop at once.
                    if (tryCount >= RetriesLimit) throw;

                    Thread.Sleep(retryWait);

                    retryWait = TimeSpan.FromMinutes(retryWait.TotalMinutes * RetriesLimitProgress);
                    log.Warn(exception, string.Format(Resources.ThereWasAnErrorOfFileVersionRecoveryCheckingLogs, tryCount, RetriesLimit), (object[])new object[0]);
                }
            }
        }

        private void Process()
        {
            var log = OperationOrLog;
            // Starts as the download temp path and may be replaced by the local backup copy or the
            // merged delta output. The finally block deletes whichever path it ends up as, plus
            // both fixed temp paths.
            var currentVersionFileName = tempFilePath;
            try
            {
                RecoveryProcessor.OnOperation(Resources.Downloading, GetVSystemName(), GetFileName());

                string finalFilePath;
                // True means the file was already reported as finished or skipped without any
                // download, so there is nothing to move.
                if (CreateHistoryFileVersion(out finalFilePath))
                    return;

                bool isLastVersionFileExists = CheckLastVersionFile(ref currentVersionFileName);
                // Without a local copy, the base version is the first recovery info entry,
                // downloaded to tempFilePath. The full version size is passed so the unzip mode
                // can be chosen by size.
                if (!isLastVersionFileExists)
                    RecoverFromCommonDir(RecoveryData.AdditionalInfo[0], tempFilePath, GetFileSize());

                if (RecoveryProcessor.IsStop())
                    return;

                // The default DateTime marks "no delta applied". Once a delta is merged it carries
                // the delta's write time; otherwise the moved file's own write time is reported.
                DateTime deltaLastWriteTime = new DateTime();
                // A delta is applied only on top of a downloaded base and only when there is more
                // than one entry; the last entry is the delta.
                if (!isLastVersionFileExists && RecoveryData.AdditionalInfo.Length > 1)
                {
                    currentVersionFileName = RecoverDeltaVersion(out deltaLastWriteTime);

                    if (RecoveryProcessor.IsStop())
                        return;
                }

                RecoveryProcessor.OnOperation(Resources.RecoveryProcessor_RecoverFile_Moving_to_destination_directory___, GetVSystemName(), FileName);
                finalFilePath = CalcFinalFilePath(finalFilePath);
                bool isOverridedExistingFile;
                MoveFileFromTemporaryDirectory(currentVersionFileName, finalFilePath, out isOverridedExistingFile);

                if (deltaLastWriteTime == new DateTime())
                    deltaLastWriteTime = File.GetLastWriteTime(finalFilePath);
                // Success is reported with the VSystemName and name joined by "/", unlike the
                // separate arguments given to OnFileStarted.
                RecoveryProcessor.OnFileSuccess(RecoveryData.VSystemName + "/" + GetFileName(), Version.Size, deltaLastWriteTime, isOverridedExistingFile);
                return;
            }
            catch (Exception ex)
            {
                // Rethrowing keeps the original exception type, so Recover can still tell
                // malformed-version errors apart and retry them.
                log.Error(ex);
                throw;
            }
            finally
            {
                // A cleanup failure is only logged, so it neither hides the real exception nor
                // turns a success into a failure.
                try
                {
                    File.Delete(currentVersionFileName);
                    File.Delete(tempFilePath);
                    File.Delete(deltaFilePath);
                }
                catch (Exception fex)
                {
                    log.Warn("Temp file remove error: {0}", fex.Message);
                }
            }
        }

        /// <summary>
        /// The tempFilePath parameter shadows the field; callers pass whichever file Process ended
        /// up with.
        /// </summary>
        private void MoveFileFromTemporaryDirectory(string tempFilePath, string finalFilePath, out bool isOverridedExistingFile)
        {
            var log = Operation.Current ?? Log;
            isOverridedExistingFile = false;
            if (File.Exists(finalFilePath))
            {
                // The lambda returns true when the user chose Skip and false when the target was
                // overwritten; the value ExecuteOverrideAction returns becomes the out flag.
                isOverridedExistingFile = RecoveryProcessor.ExecuteOverrideAction(() => MoveTmpFileInResolvedAction(finalFilePath, tempFilePath, log));
            }
            else
            {
                File.Move(tempFilePath, finalFilePath);
                // Attributes are reset to Normal after the move, so flags carried over from the
                // temp file such as read-only are cleared.
                File.SetAttributes(finalFilePath, FileAttributes.Normal);
                log.Debug("File created {0}.", finalFilePath);
            }
        }

        private string RecoverDeltaVersion(out DateTime previousWriteTime)
        {
            var log = OperationOrLog;
            // The merged output goes to a new GUID path rather than a field, so Process gets it
            // back as currentVersionFileName and deletes it there.
            var mergedFileName = Path.Combine(Context.TempDirectory, Guid.NewGuid().ToString());

            RecoveryProcessor.OnOperation(Resources.RecoveryProcessor_RecoverFile_Downloading_delta___, GetVSystemName(), FileName);

            // File size 0 is passed, so the size check in IsNeedToUnzipWithTempFile picks stream
            // unzip for the delta whenever StreamRecoverThreshold is above zero.
            RecoverFromCommonDir(RecoveryData.AdditionalInfo[RecoveryData.AdditionalInfo.Length - 1], deltaFilePath, 0);
            if (RecoveryProcessor.IsStop())
                Cancellation.ThrowIfCancellationRequested();

            RecoveryProcessor.OnOperation(Resources.RecoveryProcessor_RecoverFile_Merging___, GetVSystemName(), FileName);
            // The delta's write time is stamped onto the merged file below and returned to Process
            // for the success report.
            previousWriteTime = File.GetLastWriteTime(deltaFilePath);

            var swPerf = System.Diagnostics.Stopwatch.StartNew();
            // The delta is applied to the base in tempFilePath, writing the merged version to
            // mergedFileName; any nonzero return is treated as failure.
            int result = Xdelta.ApplyDelta(deltaFilePath, tempFilePath, mergedFileName);

            log.Debug("UpdateFiles finished for {0} ", swPerf.Elapsed.TotalMilliseconds);

            // A failed merge deletes the partial output and throws a malformed-version error so
            // Recover retries. If that delete itself fails, the delete exception propagates
            // instead.
            if (result != 0)
            {
                string message = string.Format("Update failed with errorCode {0}.", result);
                log.Error(message);
                try
                {
                    File.Delete(mergedFileName);
                }
                catch (Exception deleteException)
                {
                    const string deleteErrorLog = "Error on delete temporary file";
                    log.Error(deleteErrorLog, new object[] { deleteException });
                    throw;
                }
                throw new FileVersionIsMalformedException(message);
            }
            // A zero return with no output file is still treated as a malformed version.
            if (!File.Exists(mergedFileName))
                throw new FileVersionIsMalformedException("Merging file " + GetFileName() + " don't created.");
            File.SetLastWriteTime(mergedFileName, previousWriteTime);
            return mergedFileName;
        }

        /// <summary>
        /// The ref path is replaced only when a local copy was actually recovered. Any exception
        /// sets IsLocalBackupBroken on the shared processor, so later files in the batch skip the
        /// local backup at the first check.
        /// </summary>
        private bool CheckLastVersionFile(ref string tempFilePath)
        {
            if (!IsLatestVersion || RecoveryProcessor.IsLocalBackupBroken) return false;
            bool isLastVersionFileExists = false;
            try
            {
                var localData = RecoverLastVersionFromLocalBackup();
                isLastVersionFileExists = string.IsNullOrEmpty(localData) == false;
                if (isLastVersionFileExists)
                    tempFilePath = localData;
            }
            catch (Exception)
            {
                RecoveryProcessor.IsLocalBackupBroken = true;
            }
            return isLastVersionFileExists;
        }

        /// <summary>
        /// Returns false with a resolved path when the resolver can place the file. Otherwise it
        /// reports zero progress and then success, flagged as skipped when the last path action is
        /// a skip, and returns true so Process stops.
        /// </summary>
        private bool CreateHistoryFileVersion(out string finalFilePath)
        {
            var originalPath = GetVSystemName().Trim(Path.DirectorySeparatorChar);
            var fileNameResolver = RecoveryProcessor.FileNameResolver;
            bool isProccessResolvedFile = fileNameResolver.LastOriginalPathAction != UndefinedOriginalPathActions.SkipAll;
            if (isProccessResolvedFile && RecoveryProcessor.FileNameResolver.TryCreateFinalFilePath(GetFileName(), originalPath, operationId, out finalFilePath))
                return false;

            RecoveryProcessor.OnFileProgress(0, GetFileSize(), GetVSystemName(), GetFileName());
            var isSkipFile = (fileNameResolver.LastOriginalPathAction is UndefinedOriginalPathActionSkipAll) ||
                             (fileNameResolver.LastOriginalPathAction is UndefinedOriginalPathActionSkip);

            RecoveryProcessor.OnFileSuccess(GetFileName(), GetFileSize(), Version.DateTime, isSkipFile);
            finalFilePath = null;
            return true;
        }

        /// <summary>
        /// The resolved path contains operationId. Outside all-versions mode the token is removed,
        /// so the file lands at its plain name.
        /// </summary>
        protected virtual string CalcFinalFilePath(string finalFilePath)
        {
            if (!Context.RecoverAllVersion)
                return finalFilePath.Replace(operationId, String.Empty);

            return CalcUniqueFinalFilePath(finalFilePath);
        }

        /// <summary>
        /// In all-versions mode the token becomes "_RSVN_" followed by the version time formatted
        /// yyyy-MM-dd_HH-mm-ss, giving each version its own file.
        /// </summary>
        protected virtual string CalcUniqueFinalFilePath(string finalFilePath)
        {
            var dateTime = Version.DateTime;
            return finalFilePath.Replace(operationId, "_RSVN_" + dateTime.ToString("yyyy-MM-dd HH-mm-ss").Replace(' ', '_'));
        }

        /// <summary>
        /// Returns an empty string when the archive is not listed or the callback does not run.
        /// Otherwise the file is recovered into a new GUID subdirectory, and the returned path is
        /// that directory combined with the archive name.
        /// </summary>
        private string RecoverLastVersionFromLocalBackup()
        {
            var tempFile = String.Empty;
            RecoveryProcessor.RecoverySession.LocalBackupManager.TryExecute(c =>
            {
                LocalBackupArchive localBackupArchive;
                if (!c.TryGetArchiveData(GetFileName(), out localBackupArchive))
                    return;                
                var dir = Path.Combine(Context.TempDirectory, Guid.NewGuid().ToString());
                c.RecoverFile(localBackupArchive.ArchiveName, dir, Cancellation, null, null);
                tempFile = Path.Combine(dir, localBackupArchive.ArchiveName);
                    
                Log.Debug("File {0} recovered in directory {1}", localBackupArchive.FilePath, tempFile);   
                Log.Debug("File {0} not recovered, usage of local backup is not possible", localBackupArchive.FilePath);  
            }, true, false);
            return tempFile;
        }

        #region Recover version

        /// <summary>
        /// The download unpacks into the shared uncompress directory; OverwriteTempFile then moves
        /// the single unpacked file to the requested temp path.
        /// </summary>
        private void RecoverFromCommonDir(_RecoveryInfo recoveryInfo, string tempFilePath, long fileSize)
        {
            string downloadUrl = GetDownloadUrl(recoveryInfo);
            OperationOrLog.Debug("Recover: {0} from url {1}", recoveryInfo.ClientFileName, downloadUrl);
            RecoverFromAddress(recoveryInfo, downloadUrl, fileSize);
            OverwriteTempFile(tempFilePath);
        }

        /// <summary>
        /// Unless direct URLs are enabled, the URL is DownloadPath +
        /// "CloudBackup/RecoverFile.aspx?archive=" + VListPK + "&amp;file=" + DeltaPK.
        /// </summary>
        protected virtual string GetDownloadUrl(_RecoveryInfo recoveryInfo)
        {
            const string recoveryPathArchive = "CloudBackup/RecoverFile.aspx?archive=";
            const string recoveryPathFile = "&file=";
            return ApplicationSettings.UseDirectDownloadUrl
                ? recoveryInfo.DownloadUrl
                : DownloadPath + recoveryPathArchive + recoveryInfo.VListPK + recoveryPathFile + recoveryInfo.DeltaPK;
        }

        /// <summary>
        /// An OverflowException while streaming restarts the file's progress and switches to
        /// temp-file unzip for one more try. A second OverflowException in temp-file mode becomes a
        /// malformed-version error, which Recover's loop retries.
        /// </summary>
        private void RecoverFromAddress(_RecoveryInfo recoveryInfo, string downloadUrl, long fileSize)
        {
            var uncompressDirectoryPath = RecoveryProcessor.UncompressDirectoryPath;
            var cryptorZip = GetCryptorZip(recoveryInfo);
            bool isNeedToUnzipWithTempFile = IsNeedToUnzipWithTempFile(recoveryInfo.ClientFileName, fileSize);

            while (true)
            {
                try
                {
                    // The key is fetched and a new decryptor is created on each attempt, and the
                    // decryptor is disposed before any retry.
                    using (var decryptor = cryptorZip.GetDecryptor(RecoveryProcessor.RecoverySession.EncKey.GetSecret(CancellationToken.None)))
                    {
                        var downloadAgentZip = GetDownloadAgentZip(isNeedToUnzipWithTempFile, downloadUrl, uncompressDirectoryPath);
                        DownloadDataAndWriteOnDisk(downloadAgentZip, decryptor);
                        break;
                    }
                }
                catch (OverflowException last)
                {
                    Operation.Current?.Warn(last);
                    RecoveryProcessor.OnWarning(Resources.RecoveryProcessor_File_Failed_Restarting, GetVSystemName(), recoveryInfo.ClientFileName);
                    RestartFileRecovery(recoveryInfo.ServerFileName);
                    if (!isNeedToUnzipWithTempFile)
                        isNeedToUnzipWithTempFile = true; //try second time with temp file recovery
                    else
                        throw new FileVersionIsMalformedException(last.Message, last);
                }
            }
        }

        protected virtual DownloadAgent GetDownloadAgentZip(bool isNeedToUnzipWithTempFile, string url, string dirUncompress)
        {
            if (isNeedToUnzipWithTempFile)
                return new UnzipFromTempFileDownloadAgent(url, dirUncompress, GetWebBinding(), RecoveryProcessor);
            return new UnzipFromStreamDownloadAgent(url, dirUncompress, GetWebBinding(), RecoveryProcessor);
        }

        protected virtual IWebBinding GetWebBinding()
        {
            // The failover binding is used only when failover is not turned off and a binding
            // exists; otherwise the agents receive null.
            if (Context.TurnOffFailOverRecovery == false && WS.Binding != null)
                return WS.Binding;
            return null;
        }

        /// <summary>
        /// Temp-file unzip is chosen only for files at or above StreamRecoverThreshold whose
        /// extension passes CanStreamRecoverExtension; anything else is unzipped from the stream.
        /// </summary>
        private static bool IsNeedToUnzipWithTempFile(string fileName, long fileSize)
        {
            if (fileSize < ApplicationSettings.StreamRecoverThreshold)
                return false;
            if (!ApplicationSettings.CanStreamRecoverExtension(Path.GetExtension(fileName)))
                return false;
            return true;
        }

        /// <summary>
        /// Server names ending in "vdelta", matched case-insensitively, use AES-128, and other
        /// non-Ultrasafe accounts use AES-256. Ultrasafe data is refused when the FIPS-only policy
        /// is on and otherwise gets the UltrasafeMax cryptor.
        /// </summary>
        protected virtual Cryptor GetCryptorZip(_RecoveryInfo recoveryInfo)
        {
            if (recoveryInfo.ServerFileName.EndsWith("vdelta", StringComparison.OrdinalIgnoreCase))
                return Cryptor.NewAes128();

            if (Context.Account.SecurityType != SecurityType.Ultrasafe)
                return Cryptor.NewAes256();
            if (System.Security.Cryptography.CryptoConfig.AllowOnlyFipsAlgorithms)
                throw new VALSAFENException(Resources.RecoveryProcessor_DownloadFile_UltrasafeMax_data_is_not_available_for_recovery_on_FIPS);

            return Cryptor.NewUltrasafeMax(isForRecovery: true);
        }

        /// <summary>
        /// The uncompress directory must hold exactly one file; zero or several files fail the
        /// recovery with the same user message.
        /// </summary>
        private void OverwriteTempFile(string tempFilePath)
        {
            var directoryInfo = new DirectoryInfo(GetUncompressDirectoryPath());
            var fileInfos = directoryInfo.GetFiles();
            if (fileInfos.Any() == false)
            {
                Log.Error("{0} don't have any files", GetUncompressDirectoryPath());
                throw new VALSAFENException(Resources.There_was_an_error_of_the_recovery_the_file_);
            }
            if (fileInfos.Length > 1)
            {
                Log.Error("{0} more than one file {1}", GetUncompressDirectoryPath(), fileInfos.Length);
                throw new VALSAFENException(Resources.There_was_an_error_of_the_recovery_the_file_);
            }

            var fileInfo = fileInfos.Single();
            // A locked-file IOException allows four attempts in total: the counter rises 0 to 3
            // over three 200 ms waits, and the fourth lock failure rethrows.
            int tryCounter = 0;
            while (true)
            {
                try
                {
                    fileInfo.MoveTo(tempFilePath);
                }
                catch (IOException ex) when (ex.FileIsLocked())
                {
                    if (tryCounter > 2)
                    {
                        Log.Error(ex);
                        throw;
                    }
                    tryCounter++;
                    Thread.Sleep(200);
                    continue;
                }
                catch
                {
                    // Any other move failure deletes the unpacked file and is rethrown.
                    fileInfo.Delete();
                    throw;
                }
                break;
            }
            File.SetAttributes(tempFilePath, FileAttributes.Normal);
        }
        #endregion

        private void RestartFileRecovery(string progressFileName)
        {
            // InProgressSize is reset so the restarted download's progress counts from zero
            // instead of adding to the failed attempt.
            RecoveryProcessor.InProgressSize = 0;
            RecoveryBatchProcessorMessage.OnRestartCurrentFile(RecoveryProcessor, this.GetVSystemName(), progressFileName);
        }

        private void DownloadDataAndWriteOnDisk(DownloadAgent downloadAgentZip, System.Security.Cryptography.ICryptoTransform decryptor)
        {
            // Handlers are attached only for this download and detached in finally, even when
            // Download throws, so later operations are not reported against this file.
            downloadAgentZip.Progress += OnProgress;
            RecoveryEvents.Operation += OperationProgress;
            try
            {
                downloadAgentZip.Download(decryptor);
            }
            finally
            {
                RecoveryEvents.Operation -= OperationProgress;
                downloadAgentZip.Progress -= OnProgress;
            }
        }

        private void OnProgress(DownloadProgress args)
        {
            RecoveryProcessor.OnFileProgress(args.Progress, args.Total, GetVSystemName());
        }

        private void OperationProgress(string operation)
        {
            RecoveryProcessor.OnOperation(operation, GetVSystemName());
        }

        private bool MoveTmpFileInResolvedAction(string finalFilePath, string tempFilePath, ILog log)
        {
            // The resolver's answer is requested first, and a stop request is checked before the
            // existing target is touched.
            OverrideAction action = RecoveryProcessor.RecoverySession.OverrideResolver.ResolveFileAction(finalFilePath);
            if (RecoveryProcessor.IsStop())
                Cancellation.ThrowIfCancellationRequested();
            switch (action)
            {
                case OverrideAction.Overwrite:
                    // Attributes are cleared before the delete so that a read-only existing file
                    // can be removed; the moved file is normalised again afterwards.
                    File.SetAttributes(finalFilePath, FileAttributes.Normal);
                    File.Delete(finalFilePath);
                    File.Move(tempFilePath, finalFilePath);
                    File.SetAttributes(finalFilePath, FileAttributes.Normal);
                    log.Info("File {0} overridden.", finalFilePath);
                    return false;
                case OverrideAction.Skip:
                    log.Info("File {0} skipped.", finalFilePath);
                    return true;
                // Any resolver answer other than Overwrite or Skip throws NotSupportedException,
                // which leaves the temp file for Process's cleanup.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
