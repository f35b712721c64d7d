/*
 * Transport stream that sends the payload straight to the upload URL in one chunked HTTP PUT; the
 * package uses it for Wasabi storage. Bytes are hashed with MD5 as they are written, and
 * ValidateTransportHash completes the request and compares the server's ETag with that hash.
 */
using System;
using System.Net;
using System.Threading;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Plugins.Uploader.Core.Transfer;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Plugins.Uploader.S3Cloud.Transfer.TransportStreams
{
    public sealed class S3TransportStreamRaw : S3TransportStreamRegularBase
    {
        private readonly MD5Algorithm _md5 = new MD5Algorithm();

        public S3TransportStreamRaw(UploadFileInfoExt uploadFileInfo, IUploadSizeLimitCalculator calculator,
            IBackupSession session, CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
            : base(uploadFileInfo, calculator, session, forceCancel, pauseUploadEvent)
        {
            // The request body stream is opened at construction, with retries, so writes go
            // straight to the network.
            InitializeS3Stream();
        }

        protected override void PrepareRequest(HttpWebRequest request)
        {
            request.ContentType = "application/octet-stream";
            request.Method = "PUT";
            // With buffering off and chunked encoding on, the file is streamed without being held
            // in memory and without a known Content-Length.
            request.AllowWriteStreamBuffering = false;
            request.SendChunked = true;
            // The timeout comes from configuration rather than the platform default.
            request.Timeout = Config.Instance.DirectUploadTimeoutMs;
        }

        protected override void WritePayload(Byte[] buffer, Int32 offset, Int32 count)
        {
            WriteToRequestStream(buffer, offset, count);
            _md5.TransformBlock(buffer, offset, count, null, 0);
        }

        public override void ValidateTransportHash()
        {
            _md5.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
            var md5 = BitConverter.ToString(_md5.Hash).Replace("-", "").ToLowerInvariant();

            // GetResponse ends the chunked body and waits for the server's reply.
            using (var response = (HttpWebResponse)RegularRequest.GetResponse())
            {
                var etag = response.Headers["ETag"]?.Trim('"');

                // Equals compares the strings exactly, so the ETag must be lowercase hex like the
                // local hash. A missing ETag header gives null and fails the check.
                if (IsChunkSucceeded() && Equals(md5, etag))
                {
                    Calculator.Succeeded(TotalWritten);
                    return;
                }

                Calculator.Failed(TotalWritten);
                throw new CheckSumMismatchException("S3 transport hash mismatch");
            }
        }
    }
}
