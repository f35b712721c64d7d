/*
 * Uploads one package of backup-set files to S3-compatible storage, one file at a time. Upload
 * runs UploadTo, which raises per-file progress and failure events on the event bus and collects
 * an S3CloudFile for each success. It then hands those files to CommitPackage together with the
 * count it expected. The per-file Upload picks a transport stream by storage type and file size,
 * writes the file through it, checks the transport hash, and deletes the server-side file when any
 * step fails. Wasabi goes only through the raw HTTP PUT stream; AWS uses the SDK single PUT, or
 * the multipart stream above the size limit.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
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
using VALSAFEN.Plugins.Uploader.GCPCloud.Transfer;
using VALSAFEN.Plugins.Uploader.S3Cloud.Exceptions;
using VALSAFEN.Plugins.Uploader.S3Cloud.Transfer.TransportStreams;
using DorbeVex.ObraLio.Contracts;
using StorageType = VALSAFEN.Contracts.Pelnotia.UserAccount.StorageType;

namespace VALSAFEN.Plugins.Uploader.S3Cloud.Transfer.Packaging
{
    public class S3CloudPackage : CloudPackageBase
    {
        private readonly IDirectUrlProvider _directUrlProvider;
        private readonly IUploadSizeLimitCalculator _uploadSizeLimitCalculator;

        public S3CloudPackage(IReadOnlyCollection<DataUnit> backupsetFiles, IDirectUrlProvider directUrlProvider, 
            IUploadSizeLimitCalculator uploadSizeLimitCalculator, IBackupSession session, IUploadCombinedStreamFactory uploadCombinedStreamFactory) 
            : base(backupsetFiles, session, uploadCombinedStreamFactory)
        {
            _directUrlProvider = Guard.AgainstNull(directUrlProvider, nameof(directUrlProvider));
            _uploadSizeLimitCalculator = Guard.AgainstNull(uploadSizeLimitCalculator, "uploadSizeLimitCalculator");
        }

        /// <summary>
        /// These are fixed values: the package never reports itself stuck and never reports time
        /// lost to web failures.
        /// </summary>
        public override Boolean IsStuck => false;

        public override TimeSpan WebFailsTime => TimeSpan.Zero;

        public override void Upload(IEncKey encKey, CancellationToken forceCancel, ManualResetEventSlim uploadPauseEvent)
        {
            var log = OperationOrLog;
            Guard.AgainstNull(encKey, nameof(encKey));

            try
            {
                // The count is taken before uploading so CommitPackage can compare it with the
                // files that actually went up. For example, five files with one per-file failure
                // commit four uploads against an expected five.
                var expectedCount = BackupsetFiles.Count;
                var uploaded = UploadTo(encKey, forceCancel, uploadPauseEvent);
                CommitPackage(uploaded, null, expectedCount);
            }
            catch (Exception e)
            {
                if (e is WebException)
                {
                    EnumerateFailedFiles(Resources.FailedToUpload_InternetConnectionLost);
                }
                else
                {
                    EnumerateFailedFiles(Resources.FailedToUpload_ServerError);
                }

                log.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Raises one FileFailed event per file in the package, all with the same message.
        /// </summary>
        private void EnumerateFailedFiles(string errorMessage)
        {
            foreach (var dataUnit in BackupsetFiles)
            {
                EventBus.Event<FileFailed>().Raise(Args.FileFailed(dataUnit, errorMessage));
            }
        }

        /// <summary>
        /// Returns only the files that uploaded; failed files are reported through FileFailed
        /// events instead of exceptions, so one bad file does not stop the rest of the package.
        /// </summary>
        private IReadOnlyCollection<S3CloudFile> UploadTo(IEncKey encKey, CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
        {
            using var operation = this.Operation($"Uploading: {SharedEverywhere.LongExtensions.ToSizeString(Size)} byte(s)", (long)BackupsetFiles.Count);

            var result = new List<S3CloudFile>();

            // An empty package returns an empty list, so CommitPackage receives zero files against
            // an expected count of zero.
            if (BackupsetFiles.Count == 0)
            {
                operation.Info("Has nothing to upload in the package.");
                return result;
            }

            foreach (var dataUnit in BackupsetFiles)
            {
                try
                {
                    // Cancellation is checked before each file. Files after that point get no
                    // events and no entry in the result.
                    if (SessionCancellation.IsCanceled())
                    {
                        break;
                    }

                    var uploadPath = dataUnit.Path();
                    var size = dataUnit.Size;
                    var key = dataUnit.Path();
                    // The start, status and zero-progress events are raised before any bytes move,
                    // so listeners see the file begin at 0.
                    EventBus.Event<FileStarted>().Raise(key, dataUnit.Size, FileStatus.Success);
                    EventBus.Event<FileStatusChanged>().Raise(key, FileStatus.Success);
                    EventBus.Event<BytesProgress>().Raise(key, 0);

                    // A regular upload is requested here; Upload may switch it to multipart for
                    // large AWS files.
                    var uploadedFile = Upload(dataUnit, UploadUrlType.Regular, encKey, forceCancel, pauseUploadEvent);
                    result.Add(uploadedFile);

                    EventBus.Event<FileProcessed>().Raise(uploadPath, size);
                }
                catch (Exception e)
                {
                    operation.Error(e);

                    // After a failure caused by cancellation, the loop stops without raising
                    // FileFailed for that file.
                    if (Session.SessionCancellation.IsCanceled())
                    {
                        break;
                    }

                    FileArgs fileArgs;

                    // Zip-footer and checksum errors keep their own message appended to the
                    // description. A WebException maps to the lost-connection text, and anything
                    // else maps to the generic server error.
                    switch (e)
                    {
                        case InvalidZipFooterException:
                            fileArgs = Args.FileFailed(dataUnit, Resources.InvalidZipFooterDescription + " " + e.Message);
                            break;
                        case CheckSumMismatchException:
                            fileArgs = Args.FileFailed(dataUnit, Resources.CheckSumMismatchDescription + " " + e.Message);
                            break;
                        case WebException _:
                            fileArgs = Args.FileFailed(dataUnit, Resources.InternetConnectionLost);
                            break;
                        default:
                            fileArgs = Args.FileFailed(dataUnit, Resources.FailedToUpload_ServerError);
                            break;
                    }

                    EventBus.Event<FileFailed>().Raise(fileArgs);
                }
            }

            return result;
        }

        /// <summary>
        /// Any type other than Regular goes to the resumable (multipart) path.
        /// </summary>
        protected virtual IUploadStream CreateTransportStream(UploadUrlType uploadType,
            CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
        {
            if (uploadType != UploadUrlType.Regular)
            {
                return CreateTransportStreamResumable(forceCancel, pauseUploadEvent);
            }

            return CreateTransportStreamRegular(forceCancel, pauseUploadEvent);
        }

        protected virtual IUploadStream CreateTransportStreamRegular(CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
        {
            // The upload type is logged only when the log settings ask for it.
            if(Context.I.LogManager.LogSettings.LogDirectUploadType)
            {
                OperationOrLog.Debug("UploadType: Regular");
            }

            var uploadFileInfo = _directUrlProvider.GetRegular();

            // Only Wasabi and AWS have regular streams; any other storage type throws
            // NotSupportedException, which UploadTo reports as a server-error failure for that
            // file.
            IUploadStream transportStream = Session.Account.StorageType switch
            {
                StorageType.Wasabi => new S3TransportStreamRaw(uploadFileInfo, _uploadSizeLimitCalculator, Session, forceCancel, pauseUploadEvent),
                StorageType.AWS => new S3TransportStreamAwsRegular(uploadFileInfo, _uploadSizeLimitCalculator, Session, forceCancel, pauseUploadEvent),
                _ => throw new NotSupportedException($"Storage type {Session.Account.StorageType} is not supported by the S3 uploader"),
            };
            return transportStream;
        }

        protected virtual IUploadStream CreateTransportStreamResumable(CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
        {
            if (Context.I.LogManager.LogSettings.LogDirectUploadType)
            {
                OperationOrLog.Debug("UploadType: Multipart");
            }

            var uploadFileInfo = _directUrlProvider.GetResumable();

            // Only AWS has a multipart stream here. Upload switches to this path only for AWS, so
            // Wasabi files never reach it.
            IUploadStream transportStream = Session.Account.StorageType switch
            {
                StorageType.AWS => new S3TransportStreamAwsMultipart(uploadFileInfo, S3Cloud.DataBufferFactory, _uploadSizeLimitCalculator, Session, forceCancel, pauseUploadEvent),
                _ => throw new NotSupportedException($"Resumable S3 upload is not supported for storage type {Session.Account.StorageType}"),
            };

            return transportStream;
        }

        /// <summary>
        /// Uploads one file and returns its S3CloudFile after the transport hash has been checked.
        /// On any failure it deletes the partial server object, if the stream was created, and
        /// rethrows through the current operation.
        /// </summary>
        private S3CloudFile Upload(DataUnit dataUnit, UploadUrlType uploadType, IEncKey encKey, CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
        {
            var operation = Operation.CurrentOrNew;
            IHashStream stream = null;
            UploadFileInfoExt uploadFileInfo = null;

            // For example, with an upload limit of 100 MB, a 150 MB AWS file goes multipart while
            // a 50 MB file stays regular. Wasabi files are never switched.
            if (Session.Account.StorageType == StorageType.AWS &&
                uploadType == UploadUrlType.Regular && dataUnit.Size > _uploadSizeLimitCalculator.UploadSizeLimit)
            {
                uploadType = UploadUrlType.Resumable;
            }

            try
            {
                // uploadFileInfo is assigned only after the stream is created, so if opening the
                // stream fails there is no server file to delete.
                var uploadStream = CreateTransportStream(uploadType, forceCancel, pauseUploadEvent);
                stream = uploadStream.AsHashStream;
                uploadFileInfo = uploadStream.UploadFileInfo;
                var uploadFile = uploadStream.UploadFileInfo;

                var result = new S3CloudFile(dataUnit, uploadFile.UploadFileInfo.ServerFileName, uploadFile.UploadPhysicalPath,
                                    encKey, Session.FingerprintCalculator, UploadCombinedStreamFactory, Session.BackupType.ToRDSSBackupType());

                // Writing through the hash stream feeds the CRC, so the final CRC32 can be read as
                // soon as the write finishes.
                result.Upload(uploadStream, EventBus, SessionCancellation, FileReader);
                result.Crc32 = stream.GetFinalCrc32();

                // For the AWS regular stream, this call is where the data is actually sent, so
                // network errors can surface here as well as checksum mismatches.
                try
                {
                    stream.ValidateTransportHash();
                }
                catch (CheckSumMismatchException e)
                {
                    // The mismatch is rethrown with the local path and server name so the
                    // FileFailed message identifies the file.
                    throw new CheckSumMismatchException("Failed to upload [" + dataUnit.Path() + "]->[" +
                                                     result.Name + "]." + " " + e.Message);
                }

                return result;
            }
            catch (Exception e)
            {
                // The partial object at the physical path plus server file name is removed, using
                // the session's termination token.
                if (uploadFileInfo != null)
                {
                    BackupServer.DeleteFile(Path.Combine(uploadFileInfo.UploadPhysicalPath,
                        uploadFileInfo.UploadFileInfo.ServerFileName), Session.BackupTerminationToken);
                }

                // A WebException that carries an HTTP response is rewrapped with its status code
                // and description. The response is disposed once the message is built.
                if (e is WebException we)
                {
                    using var response = we.Response;
                    if (response is HttpWebResponse httpResponse)
                    {
                        throw operation.ErrorEx(new S3WebException(
                            $"Invalid status code {httpResponse.StatusCode} : {httpResponse.StatusDescription}", e));
                    }
                }

                throw operation.ErrorEx(e);
            }
            finally
            {
                // The hash stream is disposed on both success and failure, after the CRC and hash
                // have been read.
                stream?.Dispose();
            }
        }
    }
}
