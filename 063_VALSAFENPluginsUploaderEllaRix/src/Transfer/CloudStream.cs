/*
 * A write-only stream that buffers written bytes in a queue and pushes them to a transfer channel
 * in packets sized by a batcher, while keeping a running CRC32 and length of everything the server
 * has confirmed. Write enqueues and then sends packets until the queue can no longer supply one,
 * and Dispose sends whatever remains as the last packet, looping until Transfer reports success.
 * Every reply from the channel is checked in TransferDone against a locally computed position, and
 * the local CRC, length and queue move forward only after a match. Server warnings resynchronise
 * with the remote position, and communication failures back off with a random wait that grows.
 * Stopwatches record how long failures last, which decides whether the upload counts as stuck or
 * must be abandoned.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Internet;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedEverywhere;
using BytesQueue = DorbeVex.Client.Library.Core.Backup.BytesQueue;

namespace VALSAFEN.Plugins.Uploader.EllaRix.Transfer
{
    public sealed class CloudStream : Stream, ILogged
    {
        private static readonly ILog _log = Context.I.LogManager.GetLog(typeof (CloudStream));

        private readonly ITransferChannel _transferChannel;
        private readonly IBackupSession _session;
        /// <summary>
        /// Holds bytes that are written but not yet confirmed. Bytes leave it only in TransferDone
        /// after a match, so its head always sits at offset _crc32Length of the upload.
        /// </summary>
        private readonly BytesQueue _bytesQueue = new BytesQueue(1024 * 1024);

        /// <summary>
        /// Count of bytes the server has confirmed; it is also the offset sent with each packet.
        /// </summary>
        private long _crc32Length;
        /// <summary>
        /// CRC over the confirmed bytes. TransferDone replaces it with a new instance, and only
        /// after the remote CRC matches.
        /// </summary>
        private CRC32 _crc32 = new CRC32();
        /// <summary>
        /// Set at the start of each Transfer attempt and cleared only by TransferDone; while it is
        /// set, Write and Dispose return early.
        /// </summary>
        private bool _transferring;
        private bool _disposed;

        /// <summary>
        /// Obtained from the session's batcher; the Failed and Succeed calls in this class feed
        /// back into its PacketSize.
        /// </summary>
        private readonly IBatcher _batcher;
        private static readonly Random Random = new Random();
        /// <summary>
        /// Backoff delay that grows across consecutive communication failures, is capped at _1min
        /// and is reset to 0 by TransferDone.
        /// </summary>
        private int _waitTimeMs;
        private readonly int _1min = 60000;

        private readonly CancellationToken _cancellationToken;
        private readonly string _uploadUrl;
        private readonly CancellationToken _forceCancel;
        private readonly ManualResetEventSlim _pauseUploadEvent;
        /// <summary>
        /// Measures how long the current packet has been failing; IsStuck and
        /// ThrowExceptionIfWebFails read it, and TransferSuccess resets it.
        /// </summary>
        private readonly Stopwatch _webFailSw = new Stopwatch();
        private readonly TimeSpan _timeoutForBigFileStuck = TimeSpan.FromMinutes(Config.Instance.TimeoutForBigFileStuckMin);
        private readonly TimeSpan _timeoutForCancelSmallFile = TimeSpan.FromMinutes(Config.Instance.TimeoutForCancelSmallFileMin);
        /// <summary>
        /// Times the transfer call that is in progress; the finally block in Transfer resets it.
        /// </summary>
        private readonly Stopwatch _packageTransferSw = new Stopwatch();

        public CloudStream(ITransferChannel transferChannel, IBackupSession session, string uploadUrl, CancellationToken forceCancel, ManualResetEventSlim pauseUploadEvent)
        {
            _transferChannel = Guard.AgainstNull(transferChannel, "transferChannel");
            _session = Guard.AgainstNull(session, "session");
            _uploadUrl = Guard.AgainstNullOrEmpty(uploadUrl, "uploadUrl");
            _pauseUploadEvent = Guard.AgainstNull(pauseUploadEvent, "pauseUploadEvent");
            _forceCancel = forceCancel;

            _batcher = session.Batcher.Clone();
            _cancellationToken = forceCancel;
        }

        /// <summary>
        /// Only uploads whose confirmed length exceeds MaxFailOverOffsetForUploadFile can be stuck.
        /// For example, with a 10-minute timeout, a packet in flight for 11 minutes, or 11 minutes
        /// of web failures, makes this true.
        /// </summary>
        public bool IsStuck
        {
            get
            {
                if (ApplicationSettings.DisableCloudFailover)
                    return false;
                if (_crc32Length > Config.Instance.MaxFailOverOffsetForUploadFile)
                {
                    if (_packageTransferSw.Elapsed > _timeoutForBigFileStuck)
                        return true;

                    return _webFailSw.Elapsed > _timeoutForBigFileStuck;
                }

                return false;
            }
        }

        public TimeSpan WebFailTime { get { return _webFailSw.Elapsed; } }

        /// <summary>
        /// Confirmed bytes plus queued bytes: 3,000,000 confirmed and 200,000 queued gives
        /// 3,200,000.
        /// </summary>
        public override long Length { get { return _crc32Length + _bytesQueue.Length; } }
        public long Crc32Length { get { return _crc32Length; } }
        public int Crc32 { get { return _crc32.Crc32; } }
        public string Crc32Str { get { return _crc32.CrcStr; } }

        public int CurrentPacketSize { get { return _batcher.PacketSize; } }
        public int PacketsToSend { get { return _bytesQueue.PacketsCount(CurrentPacketSize); } }

        /// <summary>
        /// Data is queued first, so nothing written is lost even when the method returns early
        /// during a transfer.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            _bytesQueue.Enqueue(buffer, offset, count);

            if (_transferring)
            {
                return;
            }

            byte[] packet;
            while ((packet = _bytesQueue.Peek(_batcher.PacketSize)) != null)
                Transfer(packet, false);
        }

        /// <summary>
        /// Skipped while a transfer is in progress. Otherwise, when disposing with a valid channel,
        /// the whole remaining queue is sent as the final packet until Transfer returns true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (_transferring)
                return;

            if (disposing && _transferChannel.IsValid)
            {
                //жду выгрузки последних данных
                while (!Transfer(_bytesQueue.PeekAll(), true))
                {
                }
            }

            _disposed = true;
        }

        /// <summary>
        /// Returns true once the packet is confirmed, or after a warning once the server holds all
        /// queued data, and false when data must be sent again. Dispose loops on this result for
        /// the last packet.
        /// </summary>
        private bool Transfer(byte[] packet, bool isLast)
        {
            // Blocks while uploads are paused; the cancellation token ends the wait.
            _pauseUploadEvent.Wait(_forceCancel);

            if (_webFailSw.ElapsedMilliseconds > 0)
                _webFailSw.Start();

            _forceCancel.ThrowIfCancellationRequested();
            _transferring = true;
            
            try
            {
                _packageTransferSw.Start();
                ImitateTransferIssues();
                // The channel receives the packet with the confirmed offset and returns the remote
                // length and CRC.
                var remoteCrc = _transferChannel.Transfer(packet, _crc32Length, isLast);
                // Throws on size or checksum mismatch before any local state changes.
                TransferDone(packet, remoteCrc);

                if (isLast)
                {
                    if (_log.IsDebugEnabled)
                        _log.Debug("Final CRC32+Size=[{0}:{1}]", remoteCrc.crc32, remoteCrc.length);
                }

                return true;
            }
            catch (RestransferWarningException e)
            {
               // Its result becomes this method's result: true once the server's position is
               // absorbed and nothing is left queued.
               return HandleRestransferWarning(e, packet);
            }
            catch (RestransferCommunicationException e)
            {
                // Backs off; control then falls through to return false so the caller resends the
                // same data.
                HandleRestransferCommunicationException(e);
            }
            finally
            {
                _packageTransferSw.Reset();
                _webFailSw.Stop();
                if(_webFailSw.ElapsedMilliseconds > 0)
                    Log.Debug("Upload of the current package continuously failing for a {0}.", _webFailSw.Elapsed);
            }

            return false;
        }

        private static void ImitateTransferIssues()
        {
            if (Config.Instance.ImitateTransferIssuesMode)
            {
                Config.Instance.ReloadIfModified();
                if (Config.Instance.ImitateTransferIssues)
                    throw new RestransferCommunicationException("ImitateTransferIssues (Fake transfer issue for QA)", new WebCommunicationException("ImitateTransferIssues (Fake transfer issue for QA)"));
            }
        }

        /// <summary>
        /// Compares the server's length with the confirmed local length. If the server is ahead,
        /// the extra bytes are taken from the queue and verified. Example: local 1000, remote 1500
        /// peeks 500 bytes; if only 300 are queued, PeekAll supplies 300, and TransferDone then
        /// throws because 1300 differs from 1500.
        /// </summary>
        private bool HandleRestransferWarning(Exception e, byte[] packet)
        {
            _log.Warn("Server warning: {0}", e.Message);
            _batcher.Failed();

            var remotePosition = _transferChannel.GetPosition();
            var diff = remotePosition.length - _crc32Length;

            _log.Warn("Remote file=[{0}:{1}] while local file=[{2}:{3}]",
                remotePosition.length, remotePosition.crc32, _crc32Length, _crc32.CrcStr);

            // The server holds exactly what is confirmed, so returning false resends the packet.
            if (diff == 0)
            {
                _log.Info("Re-uploading same chunk.");
                return false;
            }

            if (diff > 0)
            {
                _log.Warn("Size diff=[{0}].", diff);
                var gap = _bytesQueue.Peek((int)diff);
                if (gap == null)
                {
                    _log.Warn("Cannot peek [{0}] bytes. Will peek only [{1}].", diff, _bytesQueue.Length);
                    gap = _bytesQueue.PeekAll();
                }

                _log.Info("Updating local crc+length with [{0}] bytes starting from [{1}] offset.", gap.Length, _crc32Length);
                TransferDone(gap, remotePosition);
                return _bytesQueue.Length == 0;
            }

            // A server that is behind the local length ends the upload with a size mismatch.
            _forceCancel.ThrowIfCancellationRequested();
            throw SizeMismatchException.New(new Position(_crc32Length, _crc32.CrcStr), remotePosition,  _transferChannel.Name, packet.Length);
        }

        /// <summary>
        /// Marks the start of web failure and classifies the inner error, then waits before the
        /// retry. Because _webFailSw has just been started, the else branch runs only after
        /// ThrowExceptionIfWebFails reset it and the ping fails.
        /// </summary>
        private void HandleRestransferCommunicationException(Exception e)
        {
            _log.Error("Failed to upload packet size=[{0}] - {1} : {2}]",
                _batcher.PacketSize, e.GetType(), e.Message);

            _webFailSw.Start();

            ThrowExceptionIfWebFails(e.InnerException);

            var pingConnection = new PingConnection(_uploadUrl);

            if (pingConnection.IsEstablished() || _webFailSw.IsRunning)
            {
                //очевидно, что ошибка носит временный характер
                _waitTimeMs += Random.Next(1000, 10000);
                if (_waitTimeMs > _1min)
                    _waitTimeMs = _1min;
            }
            else
            {
                // Establish receives the cancellation token, after which a fresh random wait of 1
                // to 60 seconds replaces the accumulated one.
                pingConnection.Establish(_cancellationToken);
                _waitTimeMs = Random.Next(1000, _1min);
            }

            _log.Info("Will retry push chunk in {0}ms", _waitTimeMs);
            Thread.Sleep(_waitTimeMs);

            if (_log.IsInfoEnabled)
                _log.Info("Current packet size=[{0}]", _batcher.PacketSize);
        }

        /// <summary>
        /// An unknown cause means the server answered with an error, so the failure timer restarts
        /// and the batcher is told. Small uploads within the failover offset throw once failures
        /// outlast the small-file timeout; any other case only tells the batcher.
        /// </summary>
        private void ThrowExceptionIfWebFails(Exception e)
        {
            if (WebCommunicationException.GetWebFailCause(e, _log) == WebFailCause.Unknown)
            {//mean that server was available, but return error
                _webFailSw.Reset();
                _batcher.Failed();
            }
            else if (!ApplicationSettings.DisableCloudFailover && _crc32Length <= Config.Instance.MaxFailOverOffsetForUploadFile)
            {
                if (_webFailSw.Elapsed > _timeoutForCancelSmallFile) 
                    throw new WebCommunicationException(e.Message, e);
            }
            else
            {
                _batcher.Failed();
            }
        }

        private void TransferSuccess()
        {
            if(_webFailSw.ElapsedMilliseconds > 0)
                Log.Debug("Upload of the current package was restored after {0}.", _webFailSw.Elapsed);
            _webFailSw.Reset();
        }

        /// <summary>
        /// Extends the current CRC with the packet into a new object, so a mismatch leaves the
        /// state as it was. Example: 4096 confirmed plus a 1024-byte packet expects a remote length
        /// of 5120.
        /// </summary>
        private void TransferDone(byte[] packet, Position crcRemote)
        {
            _forceCancel.ThrowIfCancellationRequested();

            var crc32New = new CRC32(_crc32.CrcU32);
            crc32New.ContinueCrc(packet, packet.Length);
            var crcLocal = new Position(_crc32Length + packet.Length, crc32New.CrcStr);

            if (crcLocal.length != crcRemote.length)
                throw SizeMismatchException.New(crcLocal, crcRemote, _transferChannel.Name, packet.Length);

            if (crcLocal.crc32 != crcRemote.crc32)
                throw CheckSumMismatchException.New(crcLocal, crcRemote, _transferChannel.Name, packet.Length);

            //после того как все проверили, - пора и локальные переменные перезаписать
            _crc32Length += packet.Length;
            _crc32 = crc32New;

            // An empty final packet is only verified: it raises no progress event and dequeues
            // nothing.
            if (packet.Length != 0)
            {
                TransferSuccess();
                _batcher.Succeed();
                _session.Bus.Event<BytesUploaded>().Raise(packet.Length);
                _bytesQueue.Dequeue(packet.Length);
            }
           
            _transferring = false;
            _waitTimeMs = 0;
        }

        /// <summary>
        /// Data leaves only through Write and Dispose, so there is nothing to flush.
        /// </summary>
        public override void Flush()
        {
        }

        /// <summary>
        /// Reading, seeking and resizing throw, which matches CanRead and CanSeek returning false.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("Read");
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("SetLength");
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("Seek");
        }

        // Summary:
        //     When overridden in a derived class, gets a value indicating whether the current
        //     stream supports reading.
        //
        // Returns:
        //     true if the stream supports reading; otherwise, false.
        public override bool CanRead
        {
            get
            { return false; }
        }

        //
        // Summary:
        //     When overridden in a derived class, gets a value indicating whether the current
        //     stream supports seeking.
        //
        // Returns:
        //     true if the stream supports seeking; otherwise, false.
        public override bool CanSeek
        {
            get
            { return false; }
        }

        // Summary:
        //     When overridden in a derived class, gets a value indicating whether the current
        //     stream supports writing.
        //
        // Returns:
        //     true if the stream supports writing; otherwise, false.
        public override bool CanWrite
        {
            get
            { return true; }
        }
        /// <summary>
        /// Stored only; it does not track the confirmed or queued bytes.
        /// </summary>
        public override long Position { get; set; }
        /// <summary>
        /// Exposes the shared static logger to satisfy ILogged.
        /// </summary>
        public ILog Log { get { return _log; } }
    }
}
