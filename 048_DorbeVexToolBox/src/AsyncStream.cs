/*
 * Fills a file with random or given bytes through chained asynchronous FileStream writes. Each
 * write's callback starts the next chunk until nothing is left, and then closes the stream. The
 * FileStream is opened lazily on first use and kept for later calls. WriteJunk returns a wait
 * handle that is signalled when the chain ends or a write fails. Write returns nothing and does
 * not signal that handle. bufferSize can only shrink once the object is built, so a short write
 * also limits the chunk size of later writes.
 */
using System;
using System.IO;
using System.Threading;

namespace DorbeVex.ToolBox
{
    internal class AsyncStream
    {
        private readonly string filePath;
        private uint bufferSize;
        private byte[] buffer;
        private readonly FastRandom fastRandom = new FastRandom();
        /// <summary>
        /// Starts unsignalled and is set at the end of the junk chain, both on success and on
        /// failure, so callers of WriteJunk can block on it.
        /// </summary>
        private readonly AutoResetEvent writeJunkEvent = new AutoResetEvent(false);
        private FileStream writeStream;
        private long writeStart;

        public AsyncStream(string filePath)
            : this(filePath, 8192)
        {
        }

        public AsyncStream(string filePath, uint bufferSize)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException("filePath");
            if (bufferSize == 0)
                throw new ArgumentException("buffer should be greater then 0");

            this.filePath = filePath;
            this.bufferSize = bufferSize;
            buffer = new byte[this.bufferSize];
        }

        public WaitHandle WriteJunk(long junkFileSize)
        {
            WriteJunkImp(junkFileSize);
            return writeJunkEvent;
        }

        /// <summary>
        /// The chain writes full buffers until what is left is smaller than bufferSize, then writes
        /// one final short buffer. For example, 20000 bytes with 8192 gives 8192, then 8192, then
        /// 3616. A length of 0 gives one empty write and then finishes.
        /// </summary>
        private void WriteJunkImp(long length)
        {
            if (length < bufferSize)
            {
                bufferSize = (uint) length;
                buffer = new byte[bufferSize];
                fastRandom.NextBytes(buffer);
            }
            else
                fastRandom.NextBytesUnsafe(buffer);
            // The bytes still to write after this chunk travel as the async state, so the callback
            // knows whether to continue.
            WriteStream.BeginWrite(buffer, 0, (int) bufferSize, WriteJunkIsDone, length - bufferSize);
        }

        private void WriteJunkIsDone(IAsyncResult ar)
        {
            try
            {
                writeStream.EndWrite(ar);
            }
            catch
            {
                // The handle is signalled before the exception is rethrown, so a caller waiting on
                // WriteJunk is not left blocked when a write fails.
                writeJunkEvent.Set();
                throw;
            }
            var length = (long) ar.AsyncState;
            if (length == 0)
            {
                writeStream.Close();
                writeJunkEvent.Set();
            }
            else
                WriteJunkImp(length);
        }

        public void Write(byte[] data)
        {
            var dataLength = data.Length;
            if (dataLength == 0)
            {
                // An empty array closes the file without writing anything.
                WriteStream.Close();
            }
            else
            {
                if (dataLength < bufferSize) bufferSize = (uint) dataLength;
                // The data is appended at the current end of the file. writeStart records where it
                // begins, so WriteIsDone can measure its progress from how much the length has
                // grown.
                WriteStream.Position = WriteStream.Length;
                writeStart = WriteStream.Position;
                WriteStream.BeginWrite(data, 0, (int) bufferSize, WriteIsDone, data);
            }
        }

        private void WriteIsDone(IAsyncResult ar)
        {
            writeStream.EndWrite(ar);
            var data = (byte[]) ar.AsyncState;
            // The next chunk starts at the offset already written and is at most bufferSize bytes,
            // until the whole array has been written and the file is closed.
            var written = (int) (writeStream.Length - writeStart);
            if (data.Length == written)
                writeStream.Close();
            else
                writeStream.BeginWrite(data, written, (int) Math.Min(bufferSize, (uint) (data.Length - written)),
                    WriteIsDone, data);
        }

        private Stream WriteStream
        {
            get
            {
                // The file is opened once without sharing and in asynchronous mode. The
                // buffer-size guard keeps the FileStream argument positive after bufferSize has
                // dropped to 0.
                return writeStream ??
                       (writeStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write,
                           FileShare.None, bufferSize > 0 ? (int) bufferSize : 2, FileOptions.Asynchronous));
            }
        }
    }
}
