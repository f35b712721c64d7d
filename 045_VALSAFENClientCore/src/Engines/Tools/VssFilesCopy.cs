/*
 * Copies a set of files by taking a Volume Shadow Copy snapshot of their volumes and reading each
 * file from the snapshot into a GUID-named .tmp file in a temp folder. Create builds the instance
 * and runs MakeCopies. MakeCopies lists the VSS writers on a background task with a one-minute
 * limit, chooses which writer classes to disable, then hands off to CopyAll, which handles the
 * snapshot and copies each file through CopyFile. Each successful copy is exposed as a TempFile
 * that reads content from the temp file but defers metadata to the original item, and per-file
 * failures are collected in Fails. Dispose deletes the temp files, and CleanupOldVssCopies removes
 * GUID-named .tmp files left in a temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using Alphaleonis.Win32.Vss;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.ReparsePoints;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.SharedContext.Logging;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Pinvoke;
using System.Threading;
using System.Threading.Tasks;
using Directory = Alphaleonis.Win32.Filesystem.Directory;
using File = Alphaleonis.Win32.Filesystem.File;
using FileInfo = Alphaleonis.Win32.Filesystem.FileInfo;
using Path = Alphaleonis.Win32.Filesystem.Path;

namespace VALSAFEN.Client.Core.Engines.Tools
{
    /// <summary>
    /// The constructor is private, so instances come only from Create and have already finished
    /// their snapshot work. Callers read Copies and Fails and must Dispose the instance to remove
    /// the temp files.
    /// </summary>
    public sealed class VssFilesCopy : Logged, IDisposable
    {
        #region Fields

        /// <summary>
        /// Enumerated once, in CopyAll. Items whose path has no resolvable root are skipped there
        /// and appear in neither Copies nor Fails.
        /// </summary>
        private readonly IEnumerable<DataUnit> _inputFiles;
        /// <summary>
        /// Stays null until CopyAll returns, so both Dispose and the Copies property see null
        /// before that.
        /// </summary>
        private IEnumerable<TempFile> _copies;
        /// <summary>
        /// Falls back to the system temp path when the given folder is null or empty. The folder
        /// itself is created on demand in MakeCopies.
        /// </summary>
        private readonly string _tmpFolder;
        /// <summary>
        /// Keyed by input item. A per-file copy exception is stored here instead of stopping the
        /// remaining copies.
        /// </summary>
        private readonly IDictionary<DataUnit, Exception> _fails = new Dictionary<DataUnit, Exception>();

        #endregion

        #region Life cycle

        private VssFilesCopy(IEnumerable<DataUnit> inputFiles, string tempFolder)
        {
            Guard.AgainstNull(inputFiles, "inputFiles");
            _inputFiles = inputFiles;
            _tmpFolder = String.IsNullOrEmpty(tempFolder) ? Path.GetTempPath() : tempFolder;
        }

        /// <summary>
        /// Does nothing before copies exist. Each DeleteTemp catches and logs its own errors, so
        /// one failed delete does not stop the others.
        /// </summary>
        public void Dispose()
        {
            if (_copies == null)
                return;
            foreach (TempFile copy in _copies)
                copy.DeleteTemp();
        }

        public static VssFilesCopy Create(IEnumerable<DataUnit> locked,
                                          string tempFolder,
                                          ICancellation cancellation)
        {
            var vssFilesCopy = new VssFilesCopy(locked, tempFolder);

            // If any step throws, the partly built instance is disposed before the exception
            // propagates, so a failed run never hands an instance to the caller.
            try
            {
                vssFilesCopy.MakeCopies(cancellation);
            }
            catch (Exception)
            {
                vssFilesCopy.Dispose();
                throw;
            }

            return vssFilesCopy;
        }

        #endregion

        #region Private

        /// <summary>
        /// The writers are enumerated first because the choice of writer classes to disable depends
        /// on which ones are installed.
        /// </summary>
        private void MakeCopies(ICancellation cancellation)
        {
            IVssImplementation impl;
            List<Guid> writerIds = GatherWriterIds(cancellation, out impl);
            List<Guid> disabledVssWriters;

            // Remove both tests for the file-system writer and drops it, leaving writerIds as
            // every other writer, and that same list becomes the disable list. Example: writers
            // {FileSystem, A, B} gives disabled {A, B}.
            if (writerIds.Remove(OperationTypeWriterId.FileSystemWriterId))
            {
                disabledVssWriters = writerIds;
                Log.Info("Found System VSS Writer. Will disable all other writers.");
            }
            else
            {
                Log.Info("System VSS Writer was not found. Will use all writers (Except Exchange Writer and MSSql Writer.");
                disabledVssWriters = new List<Guid>();
            }

            // When the file-system writer was found and was the only writer, writerIds is empty
            // and nothing is added. When it was not found, Exchange and SQL writers are excluded
            // if present. Example: writers {A, Exchange} gives disabled {Exchange}.
            if (disabledVssWriters.Count == 0)
            {
                if (writerIds.Contains(OperationTypeWriterId.ExchangeWriterId))
                    disabledVssWriters.Add(OperationTypeWriterId.ExchangeWriterId);

                if (writerIds.Contains(OperationTypeWriterId.MsSqlWiterId))
                    disabledVssWriters.Add(OperationTypeWriterId.MsSqlWiterId);
            }

            // The folder must exist before CopyAll, since each copy is created directly inside it.
            if (!Directory.Exists(_tmpFolder))
                Directory.CreateDirectory(_tmpFolder);

            _copies = CopyAll(impl, disabledVssWriters);
        }


        /// <summary>
        /// Runs the writer enumeration on a background task and polls it once per second, so that
        /// caller cancellation is noticed while VSS is slow to answer.
        /// </summary>
        private List<Guid> GatherWriterIds(ICancellation cancellation, out IVssImplementation vssImplementation)
        {
            var vssImpl = VssUtils.LoadImplementation();
            // Sets a one-minute limit on the wait. Its token is also passed to StartNew.
            var timeoutCancellation = new CancellationTokenSource(TimeSpan.FromMinutes(1));

            List<Guid> writerIds = null;

            var gatherActionResult = Task.Factory.StartNew(() =>
            {
                writerIds = GatherWritersIds(vssImpl, Log);
            }, timeoutCancellation.Token);

            // Leaves the loop when the task finishes, the caller cancels, or the minute runs out.
            while (!gatherActionResult.IsCompleted && !cancellation.IsCanceled() && !timeoutCancellation.IsCancellationRequested)
                Task.WaitAll(new[] { gatherActionResult }, TimeSpan.FromSeconds(1));

            // A null result covers both the timeout and caller cancellation, so both surface as
            // WaitForVssWritersTimeoutException.
            if (writerIds == null)
                throw new WaitForVssWritersTimeoutException();

            vssImplementation = vssImpl;

            return writerIds;
        }

        /// <summary>
        /// Uses its own short-lived backup components instance only to list writer IDs. The
        /// snapshot later uses a fresh instance.
        /// </summary>
        private static List<Guid> GatherWritersIds(IVssImplementation impl, ILog log)
        {
            var writersId = new List<Guid>();

            using (IVssBackupComponents backupComponents = impl.CreateVssBackupComponents())
            {
                backupComponents.InitializeForBackup(null);

                log.Debug("Gathering writer metadata...");
                backupComponents.GatherWriterMetadata();

                // The finally block frees the writer metadata even if reading the IDs fails.
                try
                {
                    writersId.AddRange(backupComponents.WriterMetadata.Select(t => t.WriterId));
                }
                finally
                {
                    backupComponents.FreeWriterMetadata();
                }
            }

            return writersId;
        }


        /// <summary>
        /// Groups the inputs by volume, takes one snapshot set covering every volume, then copies
        /// each file from its volume's shadow copy. A failure in the snapshot steps aborts the
        /// backup, deletes the snapshot and rethrows. A failure on a single file is only recorded
        /// in _fails.
        /// </summary>
        private IEnumerable<TempFile> CopyAll(IVssImplementation impl, List<Guid> disabledVssWriters)
        {
            using (Operation op = this.Operation())
            {
                var copies = new List<TempFile>();

                // Keys are case-insensitive, so the same root written with different casing shares
                // one snapshot volume.
                var volumes = new Dictionary<string, List<DataUnit>>(StringComparer.OrdinalIgnoreCase);
                foreach (DataUnit file in _inputFiles)
                {
                    PathRootInfo pathRoot = ReparsePointsUtils.GetFilePathRoot(file.Path());
                    // Items with no determinable root are skipped without being recorded anywhere.
                    if (pathRoot.IsEmpty)
                        continue;
                    string key = pathRoot.NtfsRootOrRootPath;
                    List<DataUnit> volumeFiles;
                    if (!volumes.TryGetValue(key, out volumeFiles))
                    {
                        volumeFiles = new List<DataUnit>();
                        volumes[key] = volumeFiles;
                    }
                    volumeFiles.Add(file);
                }

                // No VSS session is opened when no file has a usable root, and an empty list is
                // returned.
                if (volumes.Any())
                {
                    using (IVssBackupComponents backupComponents = impl.CreateVssBackupComponents())
                    {
                        op.Debug("Initialize for backup...");
                        backupComponents.InitializeForBackup(null);
                        op.Debug("Ok");

                        // Writer classes are disabled after InitializeForBackup and before
                        // GatherWriterMetadata. A failure here is only logged, and the snapshot
                        // then goes ahead with all writers.
                        if (disabledVssWriters.AnySafe())
                        {
                            try
                            {
                                op.Debug("Disabling writers...");
                                backupComponents.DisableWriterClasses(disabledVssWriters.ToArray());
                                op.Debug("Ok");
                            }
                            catch (Exception ex)
                            {
                                op.Error(ex, ex.Message);
                            }
                        }

                        op.Debug("Gather writers metadata...");
                        backupComponents.GatherWriterMetadata();
                        op.Debug("Ok");

                        op.Debug("Start snapshot...");
                        Guid snapshotId = backupComponents.StartSnapshotSet();
                        op.Debug("Ok. SnapshotId=[{0}]", snapshotId);

                        try
                        {
                            var volumeIds = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);

                            foreach (string root in volumes.Keys)
                            {
                                op.Debug("Add to snapshot [{0}]...", root);
                                Guid id = backupComponents.AddToSnapshotSet(root);
                                op.Debug("Ok. VolumeId=[{0}]", id);
                                volumeIds[root] = id;
                            }

                            op.Debug("SetBackupState...");
                            // Uses the Copy backup type with no component selection, no bootable
                            // system state and no partial file support, so writers treat this as a
                            // copy-only backup.
                            backupComponents.SetBackupState(false, false, VssBackupType.Copy, false);
                            op.Debug("Ok");

                            op.Debug("Prepare for backup...");
                            backupComponents.PrepareForBackup();
                            op.Debug("Ok");

                            op.Debug("Do snapshot set...");
                            backupComponents.DoSnapshotSet();
                            op.Debug("Ok");

                            // Snapshot properties and device paths are only available after
                            // DoSnapshotSet, which is why there is a second pass over the volumes.
                            foreach (string root in volumes.Keys)
                            {
                                Guid id = volumeIds[root];
                                List<DataUnit> volumeFiles = volumes[root];

                                op.Debug("Get properties for volume[{0}]...", id);
                                VssSnapshotProperties properties = backupComponents.GetSnapshotProperties(id);
                                op.Debug("Ok");
                                string snapshotRoot = properties.SnapshotDeviceObject;
                                if (Log.IsInfoEnabled)
                                {
                                    op.Info("VssSnapshotProperties:{0}{1}",
                                             Environment.NewLine,
                                             properties.DumpProperties());
                                }

                                foreach (DataUnit file in volumeFiles)
                                {
                                    // Maps the final path name onto the snapshot device, so the
                                    // file is read from the frozen shadow copy rather than the
                                    // live file.
                                    string sourcePath = GetSnapshotPath(Win32Api.GetFinalPathName(file.Path()), snapshotRoot);
                                    // CleanupOldVssCopies later recognises and deletes files with
                                    // these GUID-based .tmp names.
                                    string destinationPath = Path.Combine(_tmpFolder, "{0:N}.tmp".F(Guid.NewGuid()));
                                    try
                                    {
                                        CopyFile(sourcePath, destinationPath);
                                        copies.Add(new TempFile(file, destinationPath));
                                    }
                                    catch (Exception ex)
                                    {
                                        // A later failure for the same item would overwrite this
                                        // entry.
                                        _fails[file] = ex;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // On the abort path the writer metadata is freed, the writers are told
                            // the backup was aborted and the snapshot is deleted before the
                            // original exception is rethrown.
                            op.Error(ex, ex.Message);
                            op.Debug("Free writers metadata...");
                            backupComponents.FreeWriterMetadata();
                            op.Debug("Send event backup aborted");
                            backupComponents.AbortBackup();
                            op.Debug("Delete snapshot [{0}]", snapshotId);
                            backupComponents.DeleteSnapshotSet(snapshotId, true);
                            throw;
                        }

                        // Cleanup on the success path. Errors here are logged and ignored, so the
                        // copies already made are still returned.
                        try
                        {
                            op.Debug("Free writers metadata...");
                            backupComponents.FreeWriterMetadata();
                            op.Debug("Send event backup complete");
                            backupComponents.BackupComplete();
                            op.Debug("Delete snapshot [{0}]", snapshotId);
                            backupComponents.DeleteSnapshotSet(snapshotId, true);
                        }
                        catch (Exception ex)
                        {
                            op.Error(ex, "An exception occurred on deletion of the VSS Snapshot. Ignoring.");
                        }
                    }
                }

                return copies;
            }
        }

        /// <summary>
        /// Copies in 4096-byte blocks inside logged operations. On failure the destination stream
        /// is closed first, because an open file cannot be deleted. The partial file is then
        /// removed and the exception is rethrown for CopyAll to record.
        /// </summary>
        private void CopyFile(string source, string destination)
        {
            using (Operation op = this.Operation())
            {
                using (FileStream sourceStream = op.Operation("Getting access to: [{0}]".F(source),
                                                              () => File.OpenRead(source), 0, ReportLogModes.End))
                {
                    using (FileStream destStream = op.Operation("Creating: [{0}]".F(destination),
                                                                () => File.Create(destination), 0, ReportLogModes.End))
                    {
                        try
                        {
                            const int size = 4096;
                            byte[] buffer = new byte[size];
                            int read;
                            long readTotal = 0;
                            op.Operation("Copy in progress...",
                                         () =>
                                         {
                                             while ((read = sourceStream.Read(buffer, 0, size)) > 0)
                                             {
                                                 destStream.Write(buffer, 0, read);
                                                 readTotal += read;
                                                 if (read % size == 50000)
                                                     op.Debug("Copied {0}...", readTotal.ToSizeString());
                                             }
                                         });
                            op.Debug("SUCCESS: [{0}] copied to [{1}] ({2})", source, destination, readTotal.ToSizeString());
                        }
                        catch (Exception ex)
                        {
                            op.Error(ex, "FAILED: [{0}] while copying to [{1}]", source, destination);
                            destStream.Dispose();
                            File.Delete(destination);
                            throw;
                        }
                    }
                }
            }
        }

        #endregion

        #region Public Static

        #region GetSnapshotPath

        /// <summary>
        /// Rebuilds a local path under the snapshot device by stripping the root and prefixing the
        /// device. Example: if the root is "C:\" and the device is "D", then "C:\x\a.txt" becomes
        /// "x\a.txt", gains a separator because neither side has one at the join, and yields
        /// "D\x\a.txt". Returns null when no root is found.
        /// </summary>
        private static string GetSnapshotPath(string localPath, string snapshotDevice)
        {
            var seporator = Path.DirectorySeparatorChar.ToString();
            string driveLetter = ReparsePointsUtils.GetFilePathRoot(localPath).RootPath;
            if (driveLetter.IsNullOrEmpty())
                return null;

            if (Path.IsPathRooted(localPath))
                localPath = localPath.Replace(driveLetter, string.Empty);

            if ((!snapshotDevice.EndsWith(seporator)) && (!localPath.StartsWith(seporator)))
            {
                localPath = localPath.Insert(0, seporator);
            }

            return localPath.Insert(0, snapshotDevice);
        }

        #endregion


        /// <summary>
        /// Deletes only top-level .tmp files whose base name parses as a GUID, matching the names
        /// CopyAll creates, so other .tmp files are left alone. The total size is computed first
        /// for the log message. Each failed delete is logged and the loop continues.
        /// </summary>
        public static void CleanupOldVssCopies(string tempFolder)
        {
            if (!Directory.Exists(tempFolder))
                return;

            Operation op = Operation.Current;

            var filesToDelete = new List<FileInfo>();
            foreach (string path in Directory.GetFiles(tempFolder, "*.tmp", SearchOption.TopDirectoryOnly))
            {
                Guid id;
                if (!Guid.TryParse(Path.GetFileNameWithoutExtension(path), out id))
                    continue;

                filesToDelete.Add(new FileInfo(path));
            }

            long total = op.Operation("Calculating total size...", () => filesToDelete.Sum(item => item.Length));

            op.Operation("Deleting old VSS copies: {0}".F(total.ToSizeString()),
                () =>
                {
                    foreach (FileInfo fi in filesToDelete)
                    {
                        string size = fi.Length.ToSizeString();
                        string name = fi.FullName;
                        try
                        {
                            fi.Delete();
                            op.Debug("Deleting (OK) {0}: {1}".F(size, name));
                        }
                        catch (Exception ex)
                        {
                            op.Error(ex, "Deleting (FAILED) {0}: {1}".F(size, name));
                        }
                    }
                }, filesToDelete.Count);
        }
        #endregion

        #region Public Instance

        /// <summary>
        /// Null until copying has run. The elements are TempFile wrappers, so reading one gives the
        /// content of the snapshot copy.
        /// </summary>
        public IEnumerable<DataUnit> Copies { get { return _copies; } }

        public IDictionary<DataUnit, Exception> Fails { get { return _fails; } }

        #endregion

        #region Nested

        /// <summary>
        /// Stands in for the original item in a backup. Content and Size come from the temp copy,
        /// while the protect path, modification times, backup option and EndBackup are forwarded to
        /// the original item.
        /// </summary>
        class TempFile : BackupsetFile, ITemporary
        {
            private readonly DataUnit _baseline;
            private readonly string _tempFilePath;
            private static readonly ILog _logger = System.Context.I.LogManager.GetLog("TempFile");

            /// <summary>
            /// -1 means the size has not been measured yet. Size fills it in once and keeps the
            /// value.
            /// </summary>
            private long _tempFileSize = -1;

            public TempFile(DataUnit baseline, string tempFilePath)
                : base(null)
            {
                name = baseline.Path();
                _baseline = Guard.AgainstNull(baseline, "baseline");
                _tempFilePath = Guard.AgainstNullOrEmpty(tempFilePath, "tempFilePath");

            }

            public override string ProtectPath()
            {
                return _baseline.ProtectPath();
            }

            public override Stream OpenRead()
            {
                // FileShare.Read lets other readers open the copy at the same time but not
                // writers.
                return new FileStream(_tempFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            
            public override void EndBackup()
            {
                _baseline.EndBackup();
            }

            /// <summary>
            /// Errors are logged as warnings and swallowed, so Dispose can continue with the
            /// remaining files.
            /// </summary>
            public void DeleteTemp()
            {
                try
                {
                    if (_logger.IsInfoEnabled)
                        _logger.Info("Deleting [{0}]", _tempFilePath);

                    File.Delete(_tempFilePath);

                    if (_logger.IsInfoEnabled)
                        _logger.Info("Ok");
                }
                catch (Exception ex)
                {
                    if (_logger.IsWarnEnabled)
                        _logger.Warn(ex.Message);
                }
            }

            public override DateTime ModificationTimeUtc()
            {
                return _baseline.ModificationTimeUtc();
            }

            public override DateTime ModificationTime
            {
                get { return _baseline.ModificationTime; }
                set { _baseline.ModificationTime = value; }
            }

            public override long Size
            {
                get
                {
                    if (_tempFileSize == -1)
                    {
                        try
                        {
                            // Converts the path to AlphaFS long-path form before reading the file
                            // length.
                            string longPath = Alphaleonis.Win32.Filesystem.Path.GetLongPath(_tempFilePath);
                            var fileInfo = new FileInfo(longPath);
                            _tempFileSize = fileInfo.Length;
                        }
                        catch (Exception ex)
                        {
                            // On failure SizeIsUnknown is set and 0 is cached, so the lookup is
                            // not retried.
                            SizeIsUnknown = true;

                            _logger.Error("Unable to get Size for [{0}]. {1}", _tempFilePath, ex.Message);

                            _tempFileSize = 0;
                        }
                    }
                    return _tempFileSize;
                }
                // Size is read-only for temp copies, and setting it throws.
                set { throw new NotSupportedException("This operation is not supported"); }
            }

            string ITemporary.TempPath
            {
                get { return _tempFilePath; }
            }

            public override BackupOption BackupOption
            {
                get { return _baseline.BackupOption; }
                set { _baseline.BackupOption = value; }
            }
        }

        #endregion
    }
}
