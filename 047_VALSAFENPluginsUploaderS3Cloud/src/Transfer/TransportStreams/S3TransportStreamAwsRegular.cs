/*
 * Transport stream for single-request AWS S3 uploads through the AWS SDK. Bytes from the base
 * Write land in an in-memory buffered collector while an MD5 of the payload accumulates. Nothing
 * is sent until ValidateTransportHash, which issues one PutObject with the buffered data and the
 * digest, then compares the returned ETag with the local hash. Close keeps the buffer alive until
 * that call has run, and Dispose frees it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Threading;
using Amazon.S3;
using Amazon.S3.Model;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Plugins.Uploader.Core.Transfer;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Plugins.Uploader.S3Cloud.Transfer.TransportStreams
{
    public sealed class S3TransportStreamAwsRegular : S3TransportStreamRegularBase
    {
        private readonly BufferedPayloadCollector _payloadCollector;
        private readonly AwsS3UploadContext _uploadContext;
        private readonly MD5Algorithm _md5 = new MD5Algorithm();
        private Boolean _uploadAttempted;

        public S3TransportStreamAwsRegular(UploadFileInfoExt uploadFileInfo, IUploadSizeLimitCalculator calculator,
            IBackupSession session, CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
            : base(uploadFileInfo, calculator, session, forceCancel, pauseUploadEvent)
        {
            // No HTTP request is opened here. Stream.Null only fills the base target slot, so
            // InitializeS3Stream would return at once, while the payload goes to the collector.
            SetTargetStream(Stream.Null);
            _payloadCollector = new BufferedPayloadCollector(S3Cloud.DataBufferFactory);
            _uploadContext = new AwsS3UploadContext(session, uploadFileInfo.UploadFileInfo.ServerFileName);
        }

        /// <summary>
        /// Close only flushes until ValidateTransportHash has run, because the upload happens there;
        /// after that it closes the base stream, which releases the buffered payload.
        /// </summary>
        public override void Close()
        {
            Flush();
            if (_uploadAttempted)
            {
                base.Close();
            }
        }

        /// <summary>
        /// Only InitializeS3Stream calls PrepareRequest, and this sealed class never calls it.
        /// </summary>
        protected override void PrepareRequest(HttpWebRequest request)
        {
            throw new NotSupportedException("AWS regular transport does not use HttpWebRequest-based uploads.");
        }

        /// <summary>
        /// The bytes are buffered, not sent. IncrementWritten keeps TotalWritten counting the
        /// payload, which the calculator calls below report.
        /// </summary>
        protected override void WritePayload(Byte[] buffer, Int32 offset, Int32 count)
        {
            _payloadCollector.Write(buffer, offset, count);
            IncrementWritten(count);
            _md5.TransformBlock(buffer, offset, count, null, 0);
        }

        public override void ValidateTransportHash()
        {
            // Finalizes the running MD5 so _md5.Hash holds the digest of every byte written.
            _md5.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
            // Set before the request so that Close releases the buffer even if the PUT throws.
            _uploadAttempted = true;
            PutObjectResponse response;

            try
            {
                using (SegmentedReadOnlyStream inputStream = _payloadCollector.OpenRead())
                {
                    // The read stream is disposed by the using block once PutObject returns.
                    response = _uploadContext.Execute(client =>
                    {
                        // AutoCloseStream is false because the using block owns the stream.
                        // MD5Digest lets S3 reject a body whose content differs from what was
                        // hashed locally.
                        var request = new PutObjectRequest
                        {
                            BucketName = _uploadContext.BucketName,
                            Key = _uploadContext.ObjectKey,
                            InputStream = inputStream,
                            AutoCloseStream = false,
                            AutoResetStreamPosition = false,
                            ContentType = "application/octet-stream",
                            MD5Digest = Convert.ToBase64String(_md5.Hash),
                        };
                        // The async SDK call is awaited synchronously; the backup termination
                        // token can cancel it.
                        return client.PutObjectAsync(request, Session.BackupTerminationToken).GetAwaiter().GetResult();
                    });
                }
            }
            catch (Exception ex)
            {
                // Every failure, including cancellation, is wrapped in a WebException, so the
                // package reports it as a lost connection and the calculator records the failed
                // size.
                Calculator.Failed(TotalWritten);
                throw new WebException("AWS regular upload failed.", ex);
            }

            // The local hash is lowercase hex and the ETag has its quotes stripped. They are
            // compared ignoring case, so an ETag of "ABC…" matches a local "abc…".
            var localMd5 = BitConverter.ToString(_md5.Hash).Replace("-", String.Empty).ToLowerInvariant();
            var remoteMd5 = response.ETag?.Trim('"');

            // A false result from IsChunkSucceeded is treated the same as a hash mismatch.
            if (IsChunkSucceeded() && String.Equals(localMd5, remoteMd5, StringComparison.OrdinalIgnoreCase))
            {
                Calculator.Succeeded(TotalWritten);
                return;
            }

            Calculator.Failed(TotalWritten);
            throw new CheckSumMismatchException("S3 transport hash mismatch");
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                _payloadCollector?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
