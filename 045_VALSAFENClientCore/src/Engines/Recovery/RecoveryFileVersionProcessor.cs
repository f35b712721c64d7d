/*
 * Recovers one stored version of a file to its final location. Recover runs RecoverInternal in a
 * retry loop, and only FileVersionIsMalformedException triggers a retry. Each attempt first asks
 * the file name resolver whether to skip. For the latest version it may take the baseline from
 * local backup; otherwise it downloads, decrypts and unzips the baseline into the processor's
 * shared uncompress directory. If there is an increment, it merges that into the baseline. It then
 * moves the result into place, asking the override resolver when the target already exists.
 * Progress, operations and outcomes are reported to the IRecoveryWebFileBatchProcessor, whose
 * session supplies the context, cancellation token, key and resolvers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

using Operations;
using Operations.Logger;

using VALSAFEN.BlockHashDelta;
using VALSAFEN.BlockHashDelta.Exceptions;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.DB.LocalBackup;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.SharedContext.Logging;
using VALSAFEN.SharedEverywhere.Exceptions;

using DorbeVex.Client.Library.Pinvoke;
using static DorbeVex.Common.IOExceptionExtensions;

using File = Alphaleonis.Win32.Filesystem.File;
using Path = Alphaleonis.Win32.Filesystem.Path;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public class RecoveryFileVersionProcessor : Logged
    {
        private readonly string _baselineFilePath;
        private readonly string _deltaFilePath;

        /// <summary>
        /// Unique token that the file name resolver puts into the candidate final path;
        /// CalcFinalFilePath later replaces it with nothing or with a version timestamp.
        /// </summary>
        private readonly string _suffix = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Total number of attempts Recover makes, counting the first one; the field is static, so
        /// a change applies to every instance.
        /// </summary>
        public static int RetriesLimit = 7;

        public static TimeSpan RetryTimeout { get; set; } = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Factor applied to the wait after each failed attempt. With the defaults the waits are 1,
        /// 1.5, 2.25, 3.375, 5.06 and 7.59 minutes, about 20.8 minutes over 6 waits before the 7th
        /// failure is rethrown.
        /// </summary>
        public const double RetriesLimitProgress = 1.5;

        public RecoveryFileVersionProcessor(DataUnitVersion version, string fileName, bool isLatestVersion, VALSAFEN.Contracts.BackupServer.RDSS.Recovery recoveryData, IRecoveryWebFileBatchProcessor recoveryProcessor)
        {
            Version = Guard.AgainstNull(version, nameof (version));
            FileName = Guard.AgainstNullOrEmpty(fileName, nameof (fileName));
            IsLatestVersion = isLatestVersion;
            RecoveryData = Guard.AgainstNull(recoveryData, nameof (recoveryData));
            RecoveryProcessor = Guard.AgainstNull(recoveryProcessor, "RecoveryProcessor");
            // The baseline and delta temp paths are fixed per instance, so every retry reuses the
            // same names; RecoverInternal's finally deletes them after each attempt.
            _baselineFilePath = Path.Combine(Context.TempDirectory, Guid.NewGuid().ToString("N"));
            _deltaFilePath = Path.Combine(Context.TempDirectory, Guid.NewGuid().ToString("N"));
        }

        public bool IsLatestVersion { get; }

        public DataUnitVersion Version { get; }

        public VALSAFEN.Contracts.BackupServer.RDSS.Recovery RecoveryData { get; }

        public IRecoveryWebFileBatchProcessor RecoveryProcessor { get; }

        private string _fileName;
        public string FileName {
            get => _fileName;

            set {
                _fileName = value;
            }
        }

        public IRecoveryContext Context => RecoveryProcessor.RecoverySession.RecoveryContext;

        private string UncompressDirectoryPath => RecoveryProcessor.UncompressDirectoryPath;

        private string OriginalFileName => RecoveryData.FileName;

        private string System => RecoveryData.VSystemName;

        private long FileSize => Version.Size;

        protected string DownloadPath => RecoveryData.DownLoadPath;

        public CancellationToken Cancellation => RecoveryProcessor.RecoverySession.Cancellation;

        public void Recover()
        {
            var log = OperationOrLog;

            // When the caller supplies a different leaf name, the shared RecoveryData.FileName is
            // rewritten, so OriginalFileName returns the renamed path from here on. For example,
            // stored "C:\docs\a.txt" with FileName "b.txt" becomes "C:\docs\b.txt".
            var recoveryFileNameWithPathFromDB = Path.GetFileName(OriginalFileName);
            if (FileName != recoveryFileNameWithPathFromDB)
            {
                log.Info("Renaming file on recovery, original name: {0}, new name: {1}", OriginalFileName, FileName);
                RecoveryData.FileName = Path.Combine(Path.GetDirectoryName(OriginalFileName), FileName);
            }

            // Announced once, before the retry loop, so retries do not report the file as started
            // again.
            RecoveryProcessor.OnFileStarted(System, OriginalFileName, FileSize);
            Cancellation.ThrowIfCancellationRequested();

            var retry = 0;
            var timeout = RetryTimeout;
            while (true)
            {
                try
                {
                    // this is the main operation
                    RecoverInternal();
                }
                catch (FileVersionIsMalformedException e)
                {
                    // Pre-increment, so the 7th failure makes retry equal to 7 and rethrows
                    // without sleeping.
                    if (++retry >= RetriesLimit)
                        throw;

                    Thread.Sleep(timeout);
                    timeout = TimeSpan.FromMinutes(timeout.TotalMinutes * RetriesLimitProgress);
                    log.Warn(e, $"Recovery retry {retry}/{RetriesLimit} was failed.");
                    continue;
                }
                break;
            }
        }

        private void RecoverInternal()
        {
            var log = OperationOrLog;
            // Starts as the baseline temp path; it is replaced by the local backup copy or the
            // merged result, and whichever path it ends on is deleted in finally.
            var recoveredFilePath = _baselineFilePath;
            
            try
            {
                RecoveryProcessor.OnOperation(Resources.Downloading, System, OriginalFileName);

                string finalFilePath;
                // A skipped file returns here with no download; IsSkip has already reported its
                // outcome.
                if (IsSkip(out finalFilePath))
                    return;

                var isCached = CanUseLocalBackup(ref recoveredFilePath);
                
                if (!isCached)
                    DownloadFile(RecoveryData.AdditionalInfo[0], _baselineFilePath, FileSize);

                // A stop request ends the attempt quietly, with no success reported; finally still
                // removes the temp files.
                if (RecoveryProcessor.IsStop())
                    return;

                DateTime lastModDate = default(DateTime);
                // A merge happens only for downloaded baselines that have more than one record.
                // Only the last record is fetched as the delta.
                if (!isCached && RecoveryData.AdditionalInfo.Length > 1)
                {
                    recoveredFilePath = DownloadDelta(out lastModDate);
                    if (RecoveryProcessor.IsStop())
                        return;
                }

                RecoveryProcessor.OnOperation(Resources.RecoveryProcessor_RecoverFile_Moving_to_destination_directory___, System, FileName);
                finalFilePath = CalcFinalFilePath(finalFilePath);

                bool skipped;
                MoveToFinalDestination(recoveredFilePath, finalFilePath, out skipped);

                // With no delta timestamp, the date comes from the file now at the final path;
                // after a Skip, that is the existing file.
                if (lastModDate == default(DateTime))
                    lastModDate = File.GetLastWriteTime(finalFilePath);

                RecoveryProcessor.OnFileSuccess(RecoveryData.VSystemName + "\\" + OriginalFileName, Version.Size, lastModDate, skipped);
            }
            catch (Exception e)
            {
                log.Error(e);
                throw;
            }
            finally
            {
                // All three deletes share one try, so a failing delete stops the later ones; the
                // failure is only logged, so cleanup problems never fail a recovered file.
                try
                {
                    File.Delete(recoveredFilePath);
                    File.Delete(_baselineFilePath);
                    File.Delete(_deltaFilePath);
                }
                catch (Exception e)
                {
                    log.Warn("Can't remove temp file(s). {0}", e.Message);
                }
            }
            
        }
        

        /// <summary>
        /// Sets skipped to true only when the target exists and the override resolver answers Skip.
        /// In that case the recovered temp file stays where it is and is removed by
        /// RecoverInternal's cleanup.
        /// </summary>
        private void MoveToFinalDestination(string recoveredFilePath, string finalFilePath, out bool skipped)
        {
            skipped = false;

            var operation = Operations.Operation.Current;
            ILog op = operation ?? Log;

            if (File.Exists(finalFilePath))
            {
                // The lambda's return value becomes skipped: true for Skip, false after an
                // override. An unknown action throws NotSupportedException.
                skipped = RecoveryProcessor.ExecuteOverrideAction(() => {
                    var overrideResult = RecoveryProcessor.RecoverySession.OverrideResolver.ResolveFileAction(finalFilePath);

                    // ThrowIfCancellationRequested throws only if the token itself is cancelled; a
                    // stop request without cancellation falls through to the switch.
                    if (RecoveryProcessor.IsStop())
                        Cancellation.ThrowIfCancellationRequested();
                    switch (overrideResult) {
                        case OverrideAction.Override:
                            // Attributes are reset before the delete so that a read-only target
                            // can be removed, and reset again after the move so the restored file
                            // does not keep read-only or hidden flags.
                            File.SetAttributes(finalFilePath, global::System.IO.FileAttributes.Normal);
                            File.Delete(finalFilePath);
                            File.Move(recoveredFilePath, finalFilePath);
                            File.SetAttributes(finalFilePath, global::System.IO.FileAttributes.Normal);

                            op.Info("Successfully restore and override file [{0}]", finalFilePath);
                            break;
                        case OverrideAction.Skip:
                            op.Info("Successfully restore but skip override file [{0}]", finalFilePath);
                            return true;
                        default:
                            throw new NotSupportedException();
                    }

                    return false;
                });
            }
            else
            {
                File.Move(recoveredFilePath, finalFilePath);
                File.SetAttributes(finalFilePath, global::System.IO.FileAttributes.Normal);

                op.Debug("Successfully restored a file [{0}]", finalFilePath);
            }
        }

        /// <summary>
        /// Downloads the last record as the delta, merges it with the baseline into a fresh GUID
        /// temp path and returns that path. The delta's last-write time is applied to the result
        /// and passed out as the reported date.
        /// </summary>
        private string DownloadDelta(out DateTime lastModDate)
        {
            var recoveredFilePath = Path.Combine(Context.TempDirectory, Guid.NewGuid().ToString("N"));

            RecoveryProcessor.OnOperation(Resources.RecoveryProcessor_RecoverFile_Downloading_delta___, System, FileName);

            //last increment is a version data
            DownloadFile(RecoveryData.AdditionalInfo[RecoveryData.AdditionalInfo.Length - 1], _deltaFilePath, 0);
            if (RecoveryProcessor.IsStop())
                Cancellation.ThrowIfCancellationRequested();

            lastModDate = File.GetLastWriteTime(_deltaFilePath);

            ApplyDelta(_baselineFilePath, _deltaFilePath, recoveredFilePath);

            // A merge that leaves no output is treated as a malformed version, so Recover retries
            // the whole file.
            if (!File.Exists(recoveredFilePath))
                throw new FileVersionIsMalformedException("Error merging increment file. [" + OriginalFileName + "] has not been created by xd.exe");

            File.SetLastWriteTime(recoveredFilePath, lastModDate);

            return recoveredFilePath;
        }

        /// <summary>
        /// Tries the block-hash format first. Only when that reader rejects the delta format with
        /// InvalidFileFormatException does it fall back to Xdelta.
        /// </summary>
        private void ApplyDelta(string baseLineFile, string deltaFile, string recoveredFilePath)
        {
            RecoveryProcessor.OnOperation(Resources.RecoveryProcessor_RecoverFile_Merging___, System, FileName);
            if (!TryApplyBlockHashDelta(baseLineFile, deltaFile, recoveredFilePath))
            {
                ApplyXDelta(baseLineFile, deltaFile, recoveredFilePath);
            }
        }

        private bool TryApplyBlockHashDelta(string baseLineFile, string deltaFile, string recoveredFilePath)
        {
            // Returns false only for InvalidFileFormatException; any other error is wrapped as
            // FileVersionIsMalformedException, which makes Recover retry.
            using var operation = this.Operation(@do: "TryApplyBlockHashDelta", logLevel: LogLevel.Info);
            try
            {
                using (var baseLineStream = File.OpenRead(baseLineFile))
                using (var deltaStream = File.OpenRead(deltaFile))
                using (var recoveredStream = new BlockHashDeltaReadStream(baseLineStream, deltaStream))
                {
                    // Published only after both inputs are open and the merging stream is built,
                    // so a format rejection during setup returns false before this point.
                    operation.Publish();
                    using (var resultStream = File.Create(recoveredFilePath))
                    {
                        recoveredStream.CopyTo(resultStream);
                    }
                }
            }
            catch (InvalidFileFormatException)
            {
                return false;
            }
            catch (Exception e)
            {
                throw new FileVersionIsMalformedException("Error applying block hash delta", e);
            }
            return true;
        }

        private void ApplyXDelta(string baseLineFile, string deltaFile, string recoveredFilePath)
        {
            var log = OperationOrLog;
            // Argument order is delta, baseline, output. A result of 0 means success; any other
            // code deletes the partial output and throws a malformed-version exception.
            int xDeltaResult = Xdelta.ApplyDelta(deltaFile, baseLineFile, recoveredFilePath);
            if (xDeltaResult == 0)
                return;

            var error = string.Format("Cannot merge baseline with delta. Result code = [{0}]", xDeltaResult);
            log.Error(error);

            try
            {
                File.Delete(recoveredFilePath);
            }
            catch (Exception ex)
            {
                log.Error("Cannot delete the unsuccessful merge result", ex);
                // If the partial output cannot be deleted, the delete error is rethrown instead of
                // the malformed-version exception, so Recover does not retry in that case.
                throw;
            }

            throw new FileVersionIsMalformedException(error);
        }

        /// <summary>
        /// Only the latest version can come from local backup. Any exception sets
        /// IsLocalBackupBroken on the shared processor, so later files skip local backup. The ref
        /// path is changed only when a non-empty local path comes back.
        /// </summary>
        private bool CanUseLocalBackup(ref string recoverFilePath)
        {
            if (!IsLatestVersion || RecoveryProcessor.IsLocalBackupBroken)
                return false;
            var success = false;
            try
            {
                var localFilePath = RecoveryFromLocalBackup();
                success = !string.IsNullOrEmpty(localFilePath);
                if (success)
                    recoverFilePath = localFilePath;
            }
            catch (Exception)
            {
                RecoveryProcessor.IsLocalBackupBroken = true;
            }
            return success;
        }
        
        private bool IsSkip(out string finalFilePath)
        {
            // The system name is trimmed of leading and trailing separators before it goes into
            // the resolver's path building.
            string system = System.Trim(Path.DirectorySeparatorChar);
            var resolver = RecoveryProcessor.FileNameResolver;

            // Recovery goes ahead only when the last recorded action is not SkipAll and the
            // resolver can build a path; otherwise the file is reported finished at zero progress.
            if ((resolver.LastOriginalPathAction != UndefinedOriginalPathRecords.UndefinedOriginalPathActions.SkipAll) &&
                RecoveryProcessor.FileNameResolver.TryCreateFinalFilePath(OriginalFileName, system, _suffix, out finalFilePath))
                return false;

            RecoveryProcessor.OnFileProgress(0, FileSize, System, OriginalFileName);
            // The flag passed to OnFileSuccess is true only when the resolver's last action is
            // Skip or SkipAll; a failed path without a skip action reports false.
            var success = ((resolver.LastOriginalPathAction is UndefinedOriginalPathRecords.UndefinedOriginalPathActionSkipAll) ||
                    (resolver.LastOriginalPathAction is UndefinedOriginalPathRecords.UndefinedOriginalPathActionSkip));
            RecoveryProcessor.OnFileSuccess(OriginalFileName, FileSize, Version.DateTime, success);

            finalFilePath = null;
            return true;
        }

        /// <summary>
        /// The resolver's path contains _suffix. In single-version mode the token is removed. When
        /// every version is recovered, CalcUniqueFinalFilePath replaces it with a timestamp so
        /// versions do not collide.
        /// </summary>
        protected virtual string CalcFinalFilePath(string finalFilePath)
        {
            if (!Context.RecoverAllVersion)
            {
                return finalFilePath.Replace(_suffix, "");
            }
            else
            {
                return CalcUniqueFinalFilePath(finalFilePath);
            }
        }

        protected virtual string CalcUniqueFinalFilePath(string finalFilePath)
        {
            var fileDate = Version.DateTime;
            // The stamp has the form "_yyyy-MM-dd_HH.mm.ss"; the space in the format is swapped
            // for an underscore so the name has no spaces, and dots replace colons in the time.
            return finalFilePath.Replace(_suffix, "_" + fileDate.ToString(@"yyyy-MM-dd HH.mm.ss").Replace(' ', '_'));
        }

        private string RecoveryFromLocalBackup()
        {
            var localRecoverFilePath = string.Empty;
            // throwException: true lets failures reach CanUseLocalBackup, which marks the local
            // backup broken. When the archive holds no entry for the file, the path stays empty
            // and the caller downloads instead.
            RecoveryProcessor.RecoverySession.LocalBackupManager.TryExecute(localBackupServer =>
            {
                LocalBackupArchive dataArchive;
                if (!localBackupServer.TryGetArchiveData(OriginalFileName, out dataArchive))
                    return;

                // Each local recovery goes into its own GUID directory; the recovered file inside
                // it is named after the archive entry.
                var directory = Path.Combine(Context.TempDirectory, Guid.NewGuid().ToString("N"));
                localBackupServer.RecoverFile(dataArchive.ArchiveName, directory, Cancellation);
                localRecoverFilePath = Path.Combine(directory, dataArchive.ArchiveName);

                Log.Debug("Baseline {0} recovered to {1}", dataArchive.FilePath, localRecoverFilePath);
                Log.Debug("File {0} recovered from local storage.", dataArchive.FilePath);
            }, throwException: true);

            return localRecoverFilePath;
        }

        /// <summary>
        /// Downloads, decrypts and unzips one record into the shared uncompress directory, then
        /// moves the single extracted file to destinationFile.
        /// </summary>
        private void DownloadFile(_RecoveryInfo ri, string destinationFile, long fileSize)
        {
            var url = GetDownloadUrl(ri);
            OperationOrLog.Debug("Downloading [{0}] from [{1}]", ri.ClientFileName, url);
            DownloadZip(ri, url, fileSize);
            MoveFileTo(destinationFile);
        }

        protected virtual string GetDownloadUrl(_RecoveryInfo recoveryInfo)
        {
            if (!ApplicationSettings.UseDirectDownloadUrl)
            {
                // Without direct URLs, the server download path is queried with the record's
                // VListPK and DeltaPK; otherwise the record's own DownloadUrl is used.
                return DownloadPath + "?rand2=" + recoveryInfo.VListPK + "&rand3=" + recoveryInfo.DeltaPK;
            }

            return recoveryInfo.DownloadUrl;
        }

        private void DownloadZip(_RecoveryInfo recoveryInfo, string url, long fileSize)
        {
            var dirUncompress = RecoveryProcessor.UncompressDirectoryPath;
            var cryptorZip = GetCryptorZip(recoveryInfo);
            var needToUnzipWithTempFile = IsNeedToUnzipWithTempFile(recoveryInfo.ClientFileName, fileSize);

            // Loops at most twice. If an OverflowException happens in stream mode, progress is
            // reset and the download is redone once through a temp file. A second overflow in
            // temp-file mode becomes a malformed-version exception for Recover to retry.
            while (true)
            {
                try
                {
                    // A new decryptor is created from the session key on each pass, so the retry
                    // does not reuse transform state.
                    using (var decryptor = cryptorZip.GetDecryptor(RecoveryProcessor.RecoverySession.EncKey.GetSecret(Cancellation)))
                    {
                        DownloadAgent downloadAgent;

                        downloadAgent = GetDownloadAgentZip(needToUnzipWithTempFile, url, dirUncompress);
                        DownloadWith(downloadAgent, decryptor);

                        break;
                    }
                }
                catch (OverflowException e)
                {
                    Operations.Operation.Current?.Warn(e);
                    RecoveryProcessor.OnWarning(Resources.RecoveryProcessor_File_Failed_Restarting, System, recoveryInfo.ClientFileName);
                    // Resets the processor's in-progress size to 0 before the restart, so progress
                    // counts from zero again.
                    OnRestartCurrentFile(recoveryInfo.ServerFileName);
                    if (!needToUnzipWithTempFile)
                    {
                        needToUnzipWithTempFile = true;
                        continue;
                    }
                    throw new FileVersionIsMalformedException(e.Message, e);
                }
            }
        }

        protected virtual DownloadAgent GetDownloadAgentZip(bool isNeedToUnzipWithTempFile, string url, string dirUncompress)
        {
            if (isNeedToUnzipWithTempFile)
            {
                return new UnzipFromTempFileDownloadAgent(url, dirUncompress, GetWebBinding(), RecoveryProcessor);
            }
            
            return new UnzipFromStreamDownloadAgent(url, dirUncompress, GetWebBinding(), RecoveryProcessor);
        }

        protected virtual IWebBinding GetWebBinding()
        {
            // Returns null when failover recovery is turned off or no binding is set; the download
            // agents receive whatever this returns.
            if (!Context.TurnOffFailOverRecovery && WS.Binding != null)
                return WS.Binding;

            return null;
        }

        /// <summary>
        /// Returns true only when the size is at or above StreamRecoverThreshold and
        /// CanStreamRecoverExtension accepts the extension. Both conditions select the temp-file
        /// agent; anything else uses the stream agent.
        /// </summary>
        private static bool IsNeedToUnzipWithTempFile(string clientFileName, long fileSize)
        {
            if (fileSize < ApplicationSettings.StreamRecoverThreshold)
                return false;

            if (!ApplicationSettings.CanStreamRecoverExtension(Path.GetExtension(clientFileName)))
                return false;

            return true;
        }

        protected virtual Cryptor GetCryptorZip(_RecoveryInfo recoveryInfo)
        {
            // The ".zip.xceedenc" suffix is checked first, case-insensitively, and always gives
            // AES-128. Only other files depend on the account's security type.
            if (recoveryInfo.ServerFileName.EndsWith(".zip.xceedenc", StringComparison.OrdinalIgnoreCase))
                return Cryptor.NewAes128();
            
            if (Context.Account.SecurityType != Domain.SecurityType.UltrasafeMax)
            {
                return Cryptor.NewAes256();
            }
            
            // UltrasafeMax data cannot be recovered when the system allows only FIPS algorithms,
            // so this throws instead of building that cryptor.
            if (CryptoConfig.AllowOnlyFipsAlgorithms)
                throw new VALSAFENException(Resources.RecoveryProcessor_DownloadFile_UltrasafeMax_data_is_not_available_for_recovery_on_FIPS);

            return Cryptor.NewUltrasafeMax(true);
        }

        /// <summary>
        /// The shared uncompress directory must hold exactly one file after a download; zero files
        /// or several files raise the same recovery error.
        /// </summary>
        private void MoveFileTo(string destinationFile)
        {
            var dirInfo = new DirectoryInfo(UncompressDirectoryPath);
            var fileInfos = dirInfo.GetFiles();
            if (!fileInfos.Any())
            {
                Log.Error(UncompressDirectoryPath + " contains no file.");
                throw new VALSAFENException(Resources.There_was_an_error_of_the_recovery_the_file_);
            }
            if (fileInfos.Length > 1)
            {
                Log.Error($"{UncompressDirectoryPath} has to contain only one file but contains {fileInfos.Length} files.");
                throw new VALSAFENException(Resources.There_was_an_error_of_the_recovery_the_file_);
            }

            var recoveredFile = fileInfos.Single();
            int retries = 0;
            while (true)
            {
                try
                {
                    recoveredFile.MoveTo(destinationFile);
                }
                catch (IOException e) when(e.FileIsLocked())
                {
                    // A locked file gets up to three retries 200 ms apart, four attempts in all,
                    // before the IOException is rethrown.
                    if (retries > 2)
                    {
                        Log.Error(e);
                        throw;
                    }

                    ++retries;
                    Thread.Sleep(200);
                    continue;
                }
                catch
                {
                    // Any other failure deletes the extracted file, so the shared directory is
                    // empty for the next download, and then rethrows.
                    recoveredFile.Delete();
                    throw;
                }
                break;
            }
            
            File.SetAttributes(destinationFile, global::System.IO.FileAttributes.Normal);
        }

        private void OnRestartCurrentFile(string fileName)
        {
            RecoveryProcessor.InProgressSize = 0;
            RecoveryBatchProcessorMessage.OnRestartCurrentFile(RecoveryProcessor, System, fileName);
        }

        /// <summary>
        /// Both handlers are attached only for the length of one download and are removed in
        /// finally, even when Download throws.
        /// </summary>
        void DownloadWith(DownloadAgent downloadAgent, ICryptoTransform decryptor)
        {
            downloadAgent.Progress += OnDownloadAgentOnProgress;
            RecoveryEvents.Operation += OnRecoveryEventsOnOperation;

            try
            {
                downloadAgent.Download(decryptor);
            }
            finally
            {
                RecoveryEvents.Operation -= OnRecoveryEventsOnOperation;
                downloadAgent.Progress -= OnDownloadAgentOnProgress;
            }
        }

        void OnDownloadAgentOnProgress(DownloadProgress e)
        {
            // Progress is forwarded with the system name only; the file is identified by whichever
            // file the processor is currently tracking.
            RecoveryProcessor.OnFileProgress(e.Progress, e.Total, System);
        }

        private void OnRecoveryEventsOnOperation(string operation)
        {
            RecoveryProcessor.OnOperation(operation, System);
        }
    }
}
