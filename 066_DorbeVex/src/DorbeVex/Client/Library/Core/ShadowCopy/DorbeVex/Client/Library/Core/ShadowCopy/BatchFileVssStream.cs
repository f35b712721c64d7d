/*
 * Creates one Volume Shadow Copy snapshot for a set of file paths, opens read streams on those
 * files from it, and releases the snapshot on Dispose. The constructor creates and prepares the
 * snapshot once, so GetInitializedVssStream can be called repeatedly afterwards. Any setup failure
 * disposes the partly built backup and is rethrown as a generic exception that wraps the cause.
 * InitializedVssFileStream is a separate wrapper whose members forward to an inner stream; it does
 * not derive from Stream.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DorbeVex.Common.Logging;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;
using Operations.Logger;

namespace DorbeVex.Client.Library.Core.ShadowCopy.DorbeVex.Client.Library.Core.ShadowCopy
{

    public class BatchFileVssStream : IDisposable
    {
		private static readonly ILog Log = LogManager.GetLog( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

        private VssBackup vssBackup;

        public BatchFileVssStream(IEnumerable<string> filesPath)
        {
            if (filesPath == null) throw new ArgumentNullException("filePath");
            try
            {
                vssBackup = new VssBackup(false, OperationTypeWriterId.FileSystemWriterId);
                // The snapshot must be created before PreBackup prepares the copy backup, and
                // streams are opened only after both steps.
                vssBackup.CreateSnapshot(filesPath);
                vssBackup.PreBackup(Alphaleonis.Win32.Vss.VssBackupType.Copy);
            }
            catch (Exception ex)
            {
                if (vssBackup != null) { vssBackup.Dispose(); vssBackup = null; }
                Log.Error(ex);
                // The cause is kept as the inner exception, but the message is just "VSS error",
                // which is the text the uploader reports for each failed file.
                throw new Exception("VSS error", ex);
                
            }
        }

        public Stream GetInitializedVssStream(string filesPath)
        {
            Stream temp = null;
            try
            {
                // The returned stream is not tracked here; the caller owns it and must dispose it.
                temp = vssBackup.OpenStream(filesPath);
            }
            catch (Exception)
            {
                if (temp != null) { temp.Dispose(); temp = null; }
                throw;
            }
            return temp;
        }

        public void Dispose()
        {
            // Disposes only the snapshot; streams handed out earlier are not closed here.
            if (vssBackup != null) vssBackup.Dispose();
        }
    }

  

    public class InitializedVssFileStream{

        private static readonly ILog Log = LogManager.GetLog( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

        private Stream stream;

        /// <summary>
        /// Only code in this assembly can create the wrapper, which takes over the stream and
        /// disposes it in Dispose(bool).
        /// </summary>
        internal InitializedVssFileStream(Stream stream)
        {
            this.stream = stream;
       }

        public bool CanRead {
            get { return stream.CanRead; }
        }

        public bool CanSeek {
            get { return stream.CanSeek; }
        }

        public bool CanWrite {
            get { return stream.CanWrite; }
        }

        public long Length {
            get { return this.stream.Length; }
        }

        public long Position {
            get { return this.stream.Position; }
            set { this.stream.Position = value; }
        }

        /// <summary>
        /// The disposing flag is ignored; the inner stream is disposed either way.
        /// </summary>
        public void Dispose(bool disposing) {
            if (stream != null) stream.Dispose();
        }

        public void Flush() {
            stream.Flush();
        }

        public long Seek(long offset, SeekOrigin origin) {
            return stream.Seek(offset, origin);
        }

        public void SetLength(long value) {
            stream.SetLength(value);
        }

        public int Read(byte[] buffer, int offset, int count) {
            return stream.Read(buffer, offset, count);
        }

        public void Write(byte[] buffer, int offset, int count) {
            stream.Write(buffer, offset, count);
        }

    }

}
