/*
 * Streams one file to a signed GCP URL as a single chunked HTTP PUT, with the request stream as
 * the target of the HashStream base. The constructor opens the request. Each Write applies the
 * session throttler, blocks while uploads are paused, honours the force-cancel token and adds to a
 * byte count for BytesUploaded events. Close reports any bytes not yet counted.
 * ValidateTransportHash, called after closing, reads the server response and compares its CRC32C
 * with the locally computed one, reporting the outcome to the size-limit calculator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools.Throttling;
using DorbeVex.Client.Library.Core.Throttling;
using Operations;
using VALSAFEN.Plugins.Uploader.Core.Transfer;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;

namespace VALSAFEN.Plugins.Uploader.GCPCloud.Transfer.TransportStreams
{
    public class GcpTransportStreamRegular : HashStream
    {
        private readonly IBackupSession _session;
        private readonly IUploadSizeLimitCalculator _calculator;
        private readonly CancellationToken _forceCancel;
        private readonly ManualResetEventSlim _pauseUploadEvent;
        /// <summary>
        /// Gates progress events to a one-second interval; bytes written between raises are kept in
        /// _bytesUploadedThrottled.
        /// </summary>
        private readonly ExecutionThrottler _executionThrottler = new ExecutionThrottler(TimeSpan.FromSeconds(1));

        private HttpWebRequest _regularRequest;

        private readonly int _retriesLimit = ApplicationSettings.DirectUploadRetries;
        private readonly int _retryDelayMs = ApplicationSettings.DirectUploadRetriesFirstDelayMs;
        private readonly double _retryDelayMultiplier = ApplicationSettings.DirectUploadRetriesDelayMultiplier;

        private IThrottler Throttler => _session.Throttler;
        private long _bytesUploadedThrottled;

        public GcpTransportStreamRegular(
            UploadFileInfoExt uploadFileInfo,
            IUploadSizeLimitCalculator calculator,
            IBackupSession session,
            CancellationToken forceCancel,
            ManualResetEventSlim pauseUploadEvent)
            : base(uploadFileInfo)
        {
            _session = Guard.AgainstNull(session, nameof(session));
            _calculator = Guard.AgainstNull(calculator, nameof(calculator));
            _forceCancel = forceCancel;
            _pauseUploadEvent = Guard.AgainstNull(pauseUploadEvent, nameof(pauseUploadEvent));
            InitGcpStream();
        }

        public override void Close()
        {
            base.Close();
            // Reports what the timed raises in Write have not yet sent, so the session's total
            // covers every byte; the count may be zero.
            _session.Bus.Event<BytesUploaded>().Raise(_bytesUploadedThrottled);
            _bytesUploadedThrottled = 0;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            Throttler.Throttle(count);
            // Waits on the pause event with the force-cancel token, so a cancel during a pause
            // ends the wait with an exception instead of a write.
            _pauseUploadEvent.Wait(_forceCancel);
            _forceCancel.ThrowIfCancellationRequested();

            _bytesUploadedThrottled += count;

            _executionThrottler.Execute(() =>
            {
                _session.Bus.Event<BytesUploaded>().Raise(_bytesUploadedThrottled);
                _bytesUploadedThrottled = 0;
            });

            base.Write(buffer, offset, count);
        }

        private void InitGcpStream()
        {
            // A target already set means the request exists, so no second PUT is opened.
            if (IsTargetStreamSet) { return; }

            using (this.Operation(0, "InitGcpStream"))
            {
                // Each attempt rebuilds the request from scratch, so a failure in GetRequestStream
                // leaves nothing half set. The pause between attempts gets the configured first
                // delay, the multiplier and the session cancellation.
                MultipliedRetry.Retry("creating Regular GCP Stream",
                    new MultipliedPause(_retryDelayMs, _retryDelayMultiplier, _session.SessionCancellation),
                    _retriesLimit,
                    () =>
                    {
                        _regularRequest = (HttpWebRequest)WebRequest.Create(UploadFileInfo.UploadFileInfo.UploadUrl);
                        _regularRequest.ContentType = "application/octet-stream";
                        _regularRequest.Method = "PUT";
                        // With buffering off and chunked encoding on, written bytes go out as they
                        // arrive and no Content-Length has to be known beforehand.
                        _regularRequest.AllowWriteStreamBuffering = false;
                        _regularRequest.SendChunked = true;
                        _regularRequest.Timeout = Config.Instance.DirectUploadTimeoutMs;
                        SetTargetStream(_regularRequest.GetRequestStream());
                    }, UploadFileInfo.UploadFileInfo.UploadUrl,
                    _session.BackupTerminationToken);
            }
        }

        public override void ValidateTransportHash()
        {
            var finalCrc32C = GetFinalCrc32C();
            // Getting the response completes the PUT, so all data must already be written and the
            // stream closed. The response is closed at once, which frees the connection for the next upload.
            Dictionary<string, string> gcpHashes;
            using (var response = (HttpWebResponse)_regularRequest.GetResponse())
                gcpHashes = GetGcpHashes(response);

            // The simulator can fail a chunk whose hashes match; with simulation off, only the
            // hash comparison decides. A response without a crc32c entry throws
            // KeyNotFoundException here.
            if (BadInternetSimulator.IsChunkSucceeded(TotalWritten) &&
                Equals(finalCrc32C, gcpHashes["crc32c"]))
            {
                _calculator.Succeeded(TotalWritten);
            }
            else
            {
                _calculator.Failed(TotalWritten);
                throw new CheckSumMismatchException("GCP transport hash mismatch");
            }
        }

        /// <summary>
        /// Splits on commas, then on the first '=' only, so base64 padding stays in the value. The
        /// sample header gives md5 and crc32c keys, looked up case-insensitively. A missing header
        /// or an entry without '=' throws.
        /// </summary>
        public static Dictionary<string, string> GetGcpHashes(HttpWebResponse webResponse)
        {
            // x-goog-hash attribute contains hashes calculated ON SERVER upon file received.
            // x-goog-hash: md5=fKFntcXmvQxVRhr7VdKTEg==,crc32c=DW4yVQ==
            const string headerName = "x-goog-hash";

            return webResponse.Headers[headerName]
                .Split(',')
                .Select(item =>
                {
                    var i = item.IndexOf('=');
                    return Tuple.Create(item.Substring(0, i), item.Substring(i + 1));
                })
                .ToDictionary(item => item.Item1, item => item.Item2, StringComparer.OrdinalIgnoreCase);
        }
    }
}
