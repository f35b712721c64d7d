/*
 * Uploads a package of backup-set files to Google Cloud Storage one file at a time and reports
 * each file's progress and outcome on the session event bus. Upload calls UploadTo, which loops
 * over the files and calls the private Upload for each one. That method picks a regular or
 * resumable transport stream, pushes the file through a GcpCloudFile and checks its hashes. On
 * failure it deletes the partial server file and retries once as resumable. Files that upload
 * successfully are collected and handed to CommitPackage in one call, while per-file errors become
 * FileFailed events without stopping the loop.
 */
using Operations;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Plugins.Uploader.Core.Transfer;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;
using VALSAFEN.Plugins.Uploader.GCPCloud.Exceptions;
using VALSAFEN.Plugins.Uploader.GCPCloud.Transfer.TransportStreams;
using VALSAFEN.SharedContext;
using VALSAFEN.SharedEverywhere;
using DorbeVex.ObraLio.Contracts;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Threading;
using Alphaleonis.Win32.Filesystem;

namespace VALSAFEN.Plugins.Uploader.GCPCloud.Transfer.Packaging
{
    public class GcpCloudPackage : CloudPackageBase
    {
        /// <summary>
        /// Supplies the upload targets; each new transport stream asks it for one, so the retry as
        /// resumable gets its own target rather than reusing the failed one.
        /// </summary>
        private readonly IDirectUrlProvider _directUrlProvider;

        /// <summary>
        /// Shared with every transport stream this package creates: its UploadSizeLimit decides up
        /// front whether a file is too large for a regular upload, and the resumable stream reports
        /// its request sizes back to it through Succeeded and Failed.
        /// </summary>
        private readonly IUploadSizeLimitCalculator _uploadSizeLimitCalculator;

        public GcpCloudPackage(
            IReadOnlyCollection<DataUnit> backupsetFiles, IDirectUrlProvider directUrlProvider, IUploadSizeLimitCalculator uploadSizeLimitCalculator,
            IBackupSession session)
            : base(backupsetFiles, session)
        {
            _directUrlProvider = Guard.AgainstNull(directUrlProvider, "directUrlProvider");
            _uploadSizeLimitCalculator = Guard.AgainstNull(uploadSizeLimitCalculator, "uploadSizeLimitCalculator");
        }

        /// <summary>
        /// Fixed values: this package reports itself as never stuck and with no accumulated
        /// web-failure time.
        /// </summary>
        public override bool IsStuck => false;
        public override TimeSpan WebFailsTime => TimeSpan.Zero;

        /// <summary>
        /// Captures the file count before uploading and passes it to CommitPackage together with
        /// only the files that actually uploaded, so for 10 files with 2 failures the commit gets 8
        /// cloud files and a count of 10.
        /// </summary>
        public override void Upload(IEncKey encKey, CancellationToken forceCancel, ManualResetEventSlim uploadPauseEvent)
        {
            var l = this.OperationOrLog;
            Guard.AgainstNull(encKey, nameof(encKey));
            try
            {
                var backupsetFilesCount = this.BackupsetFiles.Count;
                var cloudFiles = this.UploadTo(encKey, forceCancel, uploadPauseEvent);

                base.CommitPackage(cloudFiles, null, backupsetFilesCount);
            }
            catch (Exception ex)
            {
                // Anything caught here raises FileFailed for every file in the package, including
                // files that already succeeded or already raised their own FileFailed in UploadTo.
                // A WebException gets the connection-lost message and anything else gets the
                // server-error message, then the exception is logged and rethrown unchanged.
                if (ex is WebException)
                {
                    this.EnumerateFailedFiles(Resources.FailedToUpload_InternetConnectionLost);
                }
                else
                {
                    this.EnumerateFailedFiles(Resources.FailedToUpload_ServerError);
                }
                l.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Raises one FileFailed event per backup-set file with the same message; an empty package
        /// raises nothing.
        /// </summary>
        private void EnumerateFailedFiles(string errorMessage)
        {
            foreach (var file in this.BackupsetFiles)
            {
                this.EventBus.Event<FileFailed>()
                    .Raise(
                        Args.FileFailed(file, errorMessage));
            }
        }


        /// <summary>
        /// The returned list holds only files whose upload finished, in backup-set order; failed
        /// files are reported through events instead, and the loop carries on with the next file.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope"
            , Justification = "Streams are disposed in the ChunkWebRequest class")]
        private IReadOnlyCollection<GcpCloudFile> UploadTo(IEncKey encKey, CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
        {
            using (var l = this.Operation($"Uploading: {this.Size.ToSizeString()} byte(s)", this.BackupsetFiles.Count))
            {
                var uploadedFiles = new List<GcpCloudFile>();

                // An empty package returns an empty list, so CommitPackage is still called, with
                // no files and a count of zero.
                if (this.BackupsetFiles.Count == 0)
                {
                    l.Info("Has nothing to upload in the package.");
                    return uploadedFiles;
                }

                foreach (var file in this.BackupsetFiles)
                {
                    try
                    {
                        // Cancellation is checked before each file; breaking here leaves the
                        // remaining files with no started or failed event.
                        if (this.SessionCancellation.IsCanceled()) break;

                        var originalFileName = file.Path();
                        var originalFileSize = file.Size;

                        this.EventBus.Event<FileStarted>().Raise(file.Path(), file.Size, FileStatus.Compressing);
                        this.EventBus.Event<FileStatusChanged>().Raise(file.Path(), FileStatus.Compressing);

                        // report progress is required to reset a failed file
                        this.EventBus.Event<BytesProgress>().Raise(file.Path(), 0); // reset progress from the previous try

                        // Every file starts as a regular upload; Upload itself may switch to
                        // resumable because of the size limit or after a failure.
                        var uploadedFile = Upload(file, UploadUrlType.Regular, encKey, forceCancel, pauseUploadEvent);

                        uploadedFiles.Add(uploadedFile);
                        this.EventBus.Event<FileProcessed>().Raise(originalFileName, originalFileSize);
                    }
                    catch (Exception fileException)
                    {
                        l.Error(fileException);

                        // When the session is cancelled by the time a file fails, the loop stops
                        // without raising FileFailed for that file.
                        if (this.Session.SessionCancellation.IsCanceled()) break;

                        FileArgs fileFailedArgs;
                        // Zip-footer and checksum failures keep the exception message after the
                        // localized description, whereas web and other failures show only a
                        // localized message.
                        if (fileException is InvalidZipFooterException)
                        {
                            fileFailedArgs =
                                Args.FileFailed(file, $"{Resources.InvalidZipFooterDescription} {fileException.Message}");
                        }
                        else if (fileException is CheckSumMismatchException)
                        {
                            fileFailedArgs =
                                Args.FileFailed(file, $"{Resources.CheckSumMismatchDescription} {fileException.Message}");
                        }
                        else if (fileException is WebException)
                        {
                            fileFailedArgs = Args.FileFailed(file, Resources.InternetConnectionLost);
                        }
                        else
                        {
                            fileFailedArgs = Args.FileFailed(file, Resources.FailedToUpload_ServerError);
                        }

                        this.EventBus.Event<FileFailed>().Raise(fileFailedArgs);
                    }
                }

                return uploadedFiles;
            }
        }

        /// <summary>
        /// Virtual so the stream kind can be substituted; Regular maps to the regular stream and
        /// any other value to the resumable one.
        /// </summary>
        protected virtual IUploadStream CreateTransportStream(UploadUrlType uploadType, CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
        {
            return uploadType == UploadUrlType.Regular ? this.CreateTransportStreamRegular(forceCancel, pauseUploadEvent) : this.CreateTransportStreamResumable(forceCancel, pauseUploadEvent);
        }

        protected virtual IUploadStream CreateTransportStreamRegular(CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
        {
            if (Context.I.LogManager.LogSettings.LogDirectUploadType)
            {
                this.OperationOrLog.Debug("UploadType: Regular");
            }
            // Each call asks the provider for a new regular target, so every file and every
            // attempt gets its own.
            return new GcpTransportStreamRegular(this._directUrlProvider.GetRegular(), this._uploadSizeLimitCalculator, this.Session, forceCancel, pauseUploadEvent);
        }

        protected virtual IUploadStream CreateTransportStreamResumable(CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
        {
            if (Context.I.LogManager.LogSettings.LogDirectUploadType)
            {
                this.OperationOrLog.Debug("UploadType: Resumable");
            }
            // The resumable stream also receives GcpCloud.DataBufferFactory, which it hands on to
            // its chunked base stream.
            return new GcpTransportStreamResumable(this._directUrlProvider.GetResumable(), GcpCloud.DataBufferFactory, this._uploadSizeLimitCalculator, this.Session, forceCancel, pauseUploadEvent);
        }

        /// <summary>
        /// Uploads one data unit and returns its GcpCloudFile with Crc32 set. A failed regular
        /// attempt is retried exactly once as resumable through recursion, while a resumable
        /// failure is never retried here, so the recursion is at most one level deep.
        /// </summary>
        private GcpCloudFile Upload(DataUnit dataUnit, UploadUrlType uploadType, IEncKey encKey, CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
        {
            var operation = Operations.Operation.CurrentOrNew;
            // Example: with UploadSizeLimit at 8 MB, a 20 MB file goes straight to resumable,
            // while a 5 MB file tries regular first.
            if (uploadType == UploadUrlType.Regular && dataUnit.Size > this._uploadSizeLimitCalculator.UploadSizeLimit)
            {
                uploadType = UploadUrlType.Resumable; // some upload urls could be broken. all files will fail
            }

            IHashStream hashStream = null;
            UploadFileInfoExt uploadFileInfo = null;

            try
            {
                // If creating the stream throws, uploadFileInfo stays null, which tells the catch
                // block there is no server file to delete.
                var uploadStream = this.CreateTransportStream(uploadType, forceCancel, pauseUploadEvent);

                hashStream = uploadStream.AsHashStream;
                uploadFileInfo = uploadStream.UploadFileInfo;

                var uploadFileItemInfo = uploadStream.UploadFileInfo;
                var uploadedFile = new GcpCloudFile(
                    dataUnit, uploadFileItemInfo.UploadFileInfo.ServerFileName, uploadFileItemInfo.UploadPhysicalPath,
                    encKey, this.Session.BackupType.ToRDSSBackupType());


                uploadedFile.Upload(uploadStream, this.EventBus, this.SessionCancellation, this.FileReader);
                // The CRC32 is read from the hash stream only after GcpCloudFile.Upload has pushed
                // all the data through it.
                uploadedFile.Crc32 = hashStream.GetFinalCrc32();

                // Validation runs only after Flush and Close; the resumable stream's
                // ValidateTransportHash throws InvalidOperationException until a final 200 OK
                // response has supplied the server hashes.
                hashStream.Flush();
                hashStream.Close();

                try
                {
                    hashStream.ValidateTransportHash();
                }
                catch (CheckSumMismatchException ex)
                {
                    // Rethrown as a new CheckSumMismatchException that names the local path and
                    // the server file, so UploadTo reports it with the checksum-mismatch
                    // description.
                    throw new CheckSumMismatchException("Failed to upload [" + dataUnit.Path() + "]->[" + uploadedFile.Name + "]."
                                              + " " + ex.Message);
                }

                return uploadedFile;
            }
            catch (Exception e)
            {
                // try to delete file
                if (uploadFileInfo != null)
                {
                    // Removes the partially written server object at UploadPhysicalPath combined
                    // with ServerFileName before any retry or rethrow.
                    this.BackupServer.DeleteFile(Path.Combine(
                        uploadFileInfo.UploadPhysicalPath,
                        uploadFileInfo.UploadFileInfo.ServerFileName), this.Session.BackupTerminationToken);
                }

                if (uploadType == UploadUrlType.Regular)
                {
                    // repeat upload as resumable if regular was failed
                    operation.Warn($"Failed to upload using regular upload method. Trying to use resumable upload method.");
                    // The resumable attempt builds a new stream and target, and its result or
                    // exception replaces this attempt's.
                    return this.Upload(dataUnit, UploadUrlType.Resumable, encKey, forceCancel, pauseUploadEvent);
                }

                // An HTTP error response is turned into a GcpWebException carrying the status code
                // and description, and the response is disposed first; any other failure is logged
                // and rethrown as it is.
                if (e is WebException we && we.Response is HttpWebResponse)
                {
                    using (var response = we.Response)
                    {
                        var httpResponse = (HttpWebResponse)response;
                        throw operation.ErrorEx(new GcpWebException(
                            $"Invalid status code {httpResponse.StatusCode} : {httpResponse.StatusDescription}", e));
                    }
                }
                throw operation.ErrorEx(e);
            }
            finally
            {
                // Disposes this attempt's hash stream on every path, including after the nested
                // resumable call has returned with its own stream already disposed.
                hashStream?.Dispose();
            }
        }
    }
}
