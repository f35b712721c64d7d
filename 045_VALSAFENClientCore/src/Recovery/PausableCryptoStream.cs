/*
 * Extends CryptoStream so that another thread can pause, resume, stop or cancel reading, and
 * reports a running byte total after each read. Pause, Resume and Stop only set flags, and Read
 * checks them before each base read.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace VALSAFEN.Client.Core.Recovery
{
    public class PausableCryptoStream : CryptoStream
    {
        private bool pause;
        private bool stop;
        private long bytesRead;
        private readonly CancellationToken cancel;

        public event Action<long> OnRead;

        public PausableCryptoStream(Stream stream, ICryptoTransform transform, CryptoStreamMode cryptoStreamMode, CancellationToken cancel) 
            : base(stream, transform, cryptoStreamMode)
        {
            this.cancel = cancel;
            this.bytesRead = 0L;
        }

        public void Pause()
        {
            this.pause = true;
        }

        public void Resume()
        {
            this.pause = false;
        }

        public void Stop()
        {
            this.stop = true;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Waits in 200 ms steps while paused, so Resume takes effect with up to about 200 ms
            // delay. Stop and cancellation also end the wait while paused.
            while (this.pause && !this.stop && !cancel.IsCancellationRequested)
            {
                Thread.Sleep(200);
            }
            // Stop is checked after the wait, so it wins over a pause. It also throws when the
            // stream was never paused.
            if (this.stop)
            {
                throw new DownloadAbortedException(this.stop);
            }
            cancel.ThrowIfCancellationRequested();
            var readCount = base.Read(buffer, offset, count);
            // The reported total is cumulative: reads of 4096 and then 1000 bytes report 4096 and
            // then 5096.
            bytesRead += readCount;
            this.OnRead?.Invoke(bytesRead);
            return readCount;
        }

        /// <summary>
        /// Length reports 0 whatever data flows through the stream.
        /// </summary>
        public override long Length{ get { return 0L; } }
    }
}
