/*
 * Exposes one file as a read-through Stream backed by its own Volume Shadow Copy snapshot, so its
 * content can be read from the snapshot rather than from the live file. The constructor snapshots
 * just that path, prepares a copy backup and opens the file's stream from the snapshot. Every
 * Stream member then forwards to that inner stream.
 */
using System;
using System.IO;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;

namespace DorbeVex.Client.Library.Core.ShadowCopy
{
	public class SingleFileVssStream : Stream
	{
		private VssBackup vssBackup;
		private Stream stream;
		
		public SingleFileVssStream(string filePath)
		{
			// Empty paths are rejected too, not only null.
			if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException("filePath");
			try
			{
				this.vssBackup = new VssBackup(false, OperationTypeWriterId.FileSystemWriterId);
				this.vssBackup.CreateSnapshot(new System.Collections.Generic.List<string> {filePath});
				this.vssBackup.PreBackup(Alphaleonis.Win32.Vss.VssBackupType.Copy);
				this.stream = this.vssBackup.OpenStream(filePath);
			}
			catch (Exception)
			{
                // Both resources are released on failure and the original exception is rethrown
                // unchanged, unlike the batch variant, which wraps it.
                if (vssBackup != null) { vssBackup.Dispose(); vssBackup = null; }
                if (stream != null) { stream.Dispose(); stream = null; }
				throw;
			}
		}

        /// <summary>
        /// The stream read from the snapshot is disposed before the snapshot.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (stream != null) stream.Dispose();
            if (vssBackup != null) vssBackup.Dispose();
            // Base disposal runs last, after both the stream and the snapshot are released.
            base.Dispose(disposing);
        }

		public override void Flush()
		{
			stream.Flush();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
            return stream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
            stream.SetLength(value);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
            return stream.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
            stream.Write(buffer, offset, count);
		}

		public override bool CanRead
		{
			get { return stream.CanRead; }
		}

		public override bool CanSeek
		{
			get { return stream.CanSeek; }
		}

		public override bool CanWrite
		{
			get { return stream.CanWrite; }
		}

		public override long Length
		{
			get { return this.stream.Length; }
		}

		public override long Position
		{
			get { return this.stream.Position; }
			set { this.stream.Position = value; }
		}
    }
}
