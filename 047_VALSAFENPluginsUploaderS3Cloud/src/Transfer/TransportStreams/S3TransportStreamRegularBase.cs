/*
 * Shared base for the single-request S3 transport streams. Each Write passes through bandwidth
 * throttling, the pause event and the force-cancel token before the subclass's WritePayload sends
 * or buffers the bytes, and then the base hash is updated. Uploaded-byte counts are collected and
 * reported on the session bus through a one-second throttler, and any remainder is reported on
 * Close. InitializeS3Stream opens the HTTP request stream, with retries, for subclasses that write
 * straight to the network.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using Operations;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools.Throttling;
using DorbeVex.Client.Library.Core.Throttling;
using VALSAFEN.Plugins.Uploader.Core.Transfer;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;
using VALSAFEN.Plugins.Uploader.GCPCloud.Transfer.TransportStreams;

namespace VALSAFEN.Plugins.Uploader.S3Cloud.Transfer.TransportStreams
{
    public abstract class S3TransportStreamRegularBase : HashStream
    {
        private readonly IBackupSession _session;
        private readonly CancellationToken _forceCancel;
        private readonly ManualResetEventSlim _pauseUploadEvent;
        private HttpWebRequest _regularRequest;
        private Int64 _bytesUploadedThrottled;
        /// <summary>
        /// Bytes not yet reported by this throttler stay in _bytesUploadedThrottled until a later
        /// Write or Close reports them.
        /// </summary>
        private readonly ExecutionThrottler _executionThrottler = new ExecutionThrottler(TimeSpan.FromSeconds(1));
        /// <summary>
        /// Retry settings are read once, when the stream is constructed.
        /// </summary>
        private readonly int _retriesLimit = ApplicationSettings.DirectUploadRetries;
        private readonly int _retryDelayMs = ApplicationSettings.DirectUploadRetriesFirstDelayMs;
        private readonly double _retryDelayMultiplier = ApplicationSettings.DirectUploadRetriesDelayMultiplier;

        protected IBackupSession Session => _session;
        protected IUploadSizeLimitCalculator Calculator { get; }
        protected HttpWebRequest RegularRequest => _regularRequest;
        private IThrottler Throttler => _session.Throttler;

        protected S3TransportStreamRegularBase(UploadFileInfoExt uploadFileInfo, IUploadSizeLimitCalculator calculator,
            IBackupSession session, CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent) : base(
            uploadFileInfo, null)
        {
            _session = Guard.AgainstNull(session, "session");
            Calculator = Guard.AgainstNull(calculator, "calculator");
            _forceCancel = forceCancel;
            _pauseUploadEvent = Guard.AgainstNull(pauseUploadEvent, "pauseUploadEvent");
        }

        protected abstract void PrepareRequest(HttpWebRequest request);
        protected abstract void WritePayload(Byte[] buffer, Int32 offset, Int32 count);

        protected void InitializeS3Stream()
        {
            // Once a target stream exists, further calls do nothing.
            if (IsTargetStreamSet)
            {
                return;
            }

            using var operation = this.Operation();

            // Each attempt builds a new request, applies the subclass's settings and opens its
            // body stream. The target is set only after GetRequestStream succeeds.
            MultipliedRetry.Retry("creating Regular S3 Stream", new MultipliedPause(_retryDelayMs, _retryDelayMultiplier, _session.SessionCancellation), _retriesLimit, () =>
            {
                _regularRequest = (HttpWebRequest)WebRequest.Create(UploadFileInfo.UploadFileInfo.UploadUrl);
                PrepareRequest(_regularRequest);
                SetTargetStream(_regularRequest.GetRequestStream());
            }, UploadFileInfo.UploadFileInfo.UploadUrl,_session.BackupTerminationToken);
        }

        public override void Close()
        {
            // Reports whatever byte count the throttler has not yet reported. For example, 300
            // bytes written since the last report are reported here.
            base.Close();
            _session.Bus.Event<BytesUploaded>().Raise(_bytesUploadedThrottled);
            _bytesUploadedThrottled = 0;
        }

        public override void Write(Byte[] buffer, Int32 offset, Int32 count)
        {
            // Throttling comes first, then the write blocks while paused. A force-cancel during
            // the pause wait, or already signalled, throws before any bytes are counted or
            // written.
            Throttler.Throttle(count);
            _pauseUploadEvent.Wait(_forceCancel);
            _forceCancel.ThrowIfCancellationRequested();
            _bytesUploadedThrottled += count;

            _executionThrottler.Execute(() =>
            {
                _session.Bus.Event<BytesUploaded>().Raise(_bytesUploadedThrottled);
                _bytesUploadedThrottled = 0;
            });

            // The subclass handles the bytes first; AddToHash then updates the base hash used for
            // the CRC and transport hash.
            WritePayload(buffer, offset, count);
            AddToHash(buffer, offset, count);
        }

        protected void WriteToRequestStream(Byte[] buffer, Int32 offset, Int32 count)
        {
            // Calls HashStream.Write directly, so the throttling, pausing and counting in this
            // class's Write are not applied twice.
            base.Write(buffer, offset, count);
        }

        protected Boolean IsChunkSucceeded()
        {
            // The outcome comes from BadInternetSimulator, based on the total bytes written.
            return BadInternetSimulator.IsChunkSucceeded(TotalWritten);
        }
    }
}
