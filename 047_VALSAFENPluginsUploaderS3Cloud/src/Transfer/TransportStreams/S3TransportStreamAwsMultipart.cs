using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using Amazon.S3.Model;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Plugins.Uploader.Core.Transfer;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;
using VALSAFEN.Plugins.Uploader.Core.Transfer.ChunkedStream;

namespace VALSAFEN.Plugins.Uploader.S3Cloud.Transfer.TransportStreams
{
    /// <summary>
    /// Upload for AWS files above the size limit: each chunk goes as one part of an S3 multipart
    /// upload (its ETag checked against the part's MD5), and the last chunk completes it.
    /// </summary>
    public sealed class S3TransportStreamAwsMultipart : ChunkedStreamBase
    {
        private readonly IBackupSession _session;
        private readonly IUploadSizeLimitCalculator _calculator;
        private readonly AwsS3UploadContext _uploadContext;
        private readonly List<PartETag> _parts = new List<PartETag>();
        private string _uploadId;
        private bool _completed;

        public S3TransportStreamAwsMultipart(UploadFileInfoExt uploadFileInfo, DataBufferFactory dataBufferFactory,
            IUploadSizeLimitCalculator calculator, IBackupSession session, CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
            : base(uploadFileInfo, dataBufferFactory, session?.Throttler, forceCancel, pauseUploadEvent, calculator)
        {
            _session = Guard.AgainstNull(session, nameof(session));
            _calculator = Guard.AgainstNull(calculator, nameof(calculator));
            _uploadContext = new AwsS3UploadContext(session, uploadFileInfo.UploadFileInfo.ServerFileName);
        }

        protected override bool SendNextChunk(DataChunk chunk, bool isLastChunk)
        {
            try
            {
                if (_uploadId == null)
                {
                    _uploadId = _uploadContext.Execute(client => client.InitiateMultipartUploadAsync(new InitiateMultipartUploadRequest
                    {
                        BucketName = _uploadContext.BucketName,
                        Key = _uploadContext.ObjectKey,
                        ContentType = "application/octet-stream",
                    }, _session.BackupTerminationToken).GetAwaiter().GetResult()).UploadId;
                }

                var items = chunk.ReadAll().ToList();
                string md5;
                using (var algorithm = MD5.Create())
                {
                    foreach (var item in items)
                    {
                        algorithm.TransformBlock(item.Data, 0, item.Length, null, 0);
                    }

                    algorithm.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
                    md5 = BitConverter.ToString(algorithm.Hash).Replace("-", string.Empty).ToLowerInvariant();
                }

                var partNumber = _parts.Count + 1;
                UploadPartResponse response;
                using (var input = new SegmentedReadOnlyStream(items))
                {
                    response = _uploadContext.Execute(client => client.UploadPartAsync(new UploadPartRequest
                    {
                        BucketName = _uploadContext.BucketName,
                        Key = _uploadContext.ObjectKey,
                        UploadId = _uploadId,
                        PartNumber = partNumber,
                        PartSize = input.Length,
                        InputStream = input,
                    }, _session.BackupTerminationToken).GetAwaiter().GetResult());
                }

                if (!string.Equals(md5, response.ETag?.Trim('"'), StringComparison.OrdinalIgnoreCase))
                {
                    _calculator.Failed(chunk.Size);
                    throw new CheckSumMismatchException("S3 part " + partNumber + " hash mismatch");
                }

                _parts.Add(new PartETag(partNumber, response.ETag));
                IncrementWritten(chunk.Size);
                _calculator.Succeeded(chunk.Size);

                if (isLastChunk)
                {
                    _uploadContext.Execute(client => client.CompleteMultipartUploadAsync(new CompleteMultipartUploadRequest
                    {
                        BucketName = _uploadContext.BucketName,
                        Key = _uploadContext.ObjectKey,
                        UploadId = _uploadId,
                        PartETags = _parts,
                    }, _session.BackupTerminationToken).GetAwaiter().GetResult());
                    _completed = true;
                }

                return true;
            }
            catch (CheckSumMismatchException)
            {
                throw;
            }
            catch (Exception e)
            {
                _calculator.Failed(chunk.Size);
                throw new WebException("AWS multipart upload failed.", e);
            }
        }

        /// <summary>
        /// Each part was checked as it went; the upload must have been completed.
        /// </summary>
        public override void ValidateTransportHash()
        {
            if (!_completed || TotalWritten != TotalRawWritten)
            {
                throw new CheckSumMismatchException("S3 multipart upload is not complete");
            }
        }
    }
}
