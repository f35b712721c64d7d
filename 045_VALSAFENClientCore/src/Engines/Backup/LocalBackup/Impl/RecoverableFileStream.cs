/*
 * A Stream wrapper that opens its inner stream lazily through a factory and, when a read or write
 * fails for network reasons, reopens it at the offset saved before the attempt. During an internet
 * outage it waits through InternetService; network path and drive errors are retried up to twice
 * per call; locked files fail at once. Each successful read raises BytesRead with the running
 * count and a length captured on the first read. Pause and Resume, called from another thread,
 * hold reads in a polling loop.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Helpers;
using DorbeVex.Common;

namespace VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl
{
    /// <summary>
    /// This stream sets only BytesRead and Total.
    /// </summary>
    public class BytesReadEventArgs : EventArgs
    {
        public long BytesRead { get; set; }
        public long Total { get; set; }
        public string System { get; set; }
        public string File { get; set; }
    }

    public class RecoverableFileStream : Stream
    {
        /// <summary>
        /// Retries per call, reset on each Read or Write; with the network up, a call makes at most
        /// three attempts for recoverable errors, while outage waits use up none.
        /// </summary>
        private static readonly int RetryThreshold = 2;

        private Stream _fileStream;
        private readonly Func<Stream> _openFileStream;
        private readonly CancellationToken _token;
        private volatile bool _pause;
        private static readonly Operations.Logger.ILog _log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Counts only bytes returned by successful reads, so a reopen does not count any bytes
        /// twice.
        /// </summary>
        private long _bytesRead;
        /// <summary>
        /// Length is read once, on the first successful read, and reused after that.
        /// </summary>
        private long? _total;

        public event EventHandler<BytesReadEventArgs> BytesRead;

        /// <summary>
        /// The factory runs on first access and again after each recoverable failure; its stream
        /// must support seeking, since reopening seeks to the saved offset.
        /// </summary>
        public RecoverableFileStream(Func<Stream> openFileStream, CancellationToken token)
        {
            _openFileStream = openFileStream;
            _token = token;
        }

        public override void Flush() { FileStream.Flush(); }

        public override long Seek(long offset, SeekOrigin origin) { return FileStream.Seek(offset, origin); }

        public override void SetLength(long value) { FileStream.SetLength(value); }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var bytesRead = 0;
            var retryCount = RetryThreshold;
            var readSuccessfull = false;
            while (!readSuccessfull)
            {
                // Pause holds the reading thread here, checking every 200 ms, until Resume is
                // called or the token is cancelled.
                while (_pause) { _token.ThrowIfCancellationRequested(); Thread.Sleep(200); }
                var currentReadOffset = 0L;
                try
                {
                    // The offset is saved before reading so a retry starts at the same place.
                    currentReadOffset = FileStream.Position;
                    bytesRead = FileStream.Read(buffer, offset, count);
                    _bytesRead += bytesRead;
                    BytesRead?.Invoke(this, new BytesReadEventArgs()
                    {
                        BytesRead = _bytesRead,
                        Total = _total ?? (_total = Length).Value,
                    });
                    readSuccessfull = true;
                }
                catch (IOException ex)
                {
                    // Lock errors are rethrown as they are, so a caller can still tell that the
                    // file is locked.
                    if (ex.FileIsLocked()) { throw; }

                    // An outage uses up no retries: the call waits until the network is back and
                    // reopens, as often as needed.
                    if (!InternetService.IsUp)
                    {
                        InternetService.Wait(_token);
                        ReopenAndSetPos(currentReadOffset);
                    }
                    else
                    {
                        if (retryCount > 0 && CanRecoverAfter(ex))
                        {
                            ReopenAndSetPos(currentReadOffset);
                            _log.Warn(ex.Message);
                            retryCount--;
                        }
                        else { throw; }
                    }
                }
            }
            return bytesRead;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            var retryCount = RetryThreshold;
            var successFull = false;
            while (!successFull)
            {
                var currentWriteOffset = 0L;
                try
                {
                    currentWriteOffset = FileStream.Position;
                    FileStream.Write(buffer, offset, count);
                    successFull = true;
                }
                catch (Exception cause)
                {
                    // Unlike Read, this catches every exception, and lock errors get no special
                    // handling.
                    if (InternetService.IsUp)
                    {
                        if (retryCount > 0 && CanRecoverAfter(cause))
                        {
                            _log.Warn(cause.Message);
                            // Writes wait one second before reopening, while reads reopen at once.
                            Task.Delay(TimeSpan.FromSeconds(1), _token).Wait(_token);
                            ReopenAndSetPos(currentWriteOffset);
                            retryCount--;
                        }
                        else { throw; }
                    }
                    else
                    {
                        // Waits on the token, so a write during an outage blocks until the
                        // network returns or the token is cancelled.
                        InternetService.Wait(_token);
                        ReopenAndSetPos(currentWriteOffset);
                    }
                }
            }
        }

        public override bool CanRead => FileStream.CanRead;
        public override bool CanSeek => FileStream.CanSeek;
        public override bool CanWrite => FileStream.CanWrite;
        public override long Length => FileStream.Length;
        public override long Position { get => FileStream.Position; set => FileStream.Position = value; }

        /// <summary>
        /// Close and Dispose both reach the inner stream, opening it through the factory if it was
        /// never opened.
        /// </summary>
        public override void Close()
        {
            base.Close();
            FileStream.Close();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            FileStream.Dispose();
        }

        private static bool CanRecoverAfter(Exception ex)
        {
            var ioe = ex as IOException;
            if (ioe.NetworkPathNotFound() || ioe.NetworkDriveNotAvailable())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opened on first use; after ReopenAndSetPos it holds the new stream.
        /// </summary>
        private Stream FileStream => _fileStream ??= _openFileStream();

        private void ReopenAndSetPos(long pos)
        {
            // The old stream is closed before the factory is called again.
            FileStream.Close();
            _fileStream = _openFileStream();
            FileStream.Seek(pos, SeekOrigin.Begin);
        }

        public void Pause() { _pause = true; }

        public void Resume() { _pause = false; }
    }
}
