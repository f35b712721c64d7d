/*
 * Copies one data unit into a local backup target file, raw or as a single-entry zip, with
 * RecoverableFileStream on both ends so network drive drops are retried. Free space is checked
 * before the target is created. A copy that does not complete, through cancellation or error,
 * deletes the partial target.
 */
using System;
using System.IO;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using Ionic.Zip;
using Ionic.Zlib;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using DorbeVex.Client.Library.Exceptions;
using VALSAFEN.SharedEverywhere;
using File = Alphaleonis.Win32.Filesystem.File;
using Path = Alphaleonis.Win32.Filesystem.Path;
using DriveInfo = Alphaleonis.Win32.Filesystem.DriveInfo;

namespace VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl
{
    public class LocalFileUploader : ILogged
    {
        private static readonly ILog _log = Context.I.LogManager.GetLog(typeof(LocalFileUploader));

        public ILog Log
        {
            get { return _log; }
        }

        public static void UploadFileLocally(string archiveName, DataUnit srcUnit, string targetPath, CancellationToken token)
        {
            Stream srcFileStream = null;
            var fileSuccessfullyCopied = false;
            var buffer = new byte[GetBufferSize(srcUnit.Size)];
            // Runs before the target is opened, so a full disk leaves no empty file behind.
            if (!HasEnoughSpace(targetPath, srcUnit.Size)) { throw new NotEnoughFreeSpaceException(); }
            try
            {
                // Creates or truncates the target. The streams get CancellationToken.None, so
                // their network waits ignore the caller's token, which is checked between chunks
                // instead.
                using (var dstFileStream = new RecoverableFileStream(() => File.Open(targetPath, FileMode.Create), CancellationToken.None))
                {
                    srcFileStream = new RecoverableFileStream(srcUnit.OpenRead, CancellationToken.None);
                    // Only units marked CanZip are compressed; others are copied byte for byte.
                    var stream = srcUnit.CanZip ? (Stream) GetZipStream(archiveName, dstFileStream, srcUnit) : dstFileStream;
                    int count;
                    while ((count = srcFileStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // Checked after each read, so the chunk just read is not written once
                        // cancellation is requested, and finally removes the partial file.
                        token.ThrowIfCancellationRequested();
                        stream.Write(buffer, 0, count);
                    }
                    // Closing the zip stream writes the archive end into the target stream, which
                    // it leaves open; the using block closes the target and writes out its last bytes.
                    stream.Close();
                }
                // Set only after the using block closes the target, so a failure while closing
                // also counts as a failed copy.
                fileSuccessfullyCopied = true;
            }
            finally
            {
                try { srcFileStream?.Close(); }
                catch (Exception ex) { _log.Error(ex, "Cannot close source file stream"); }
                if (!fileSuccessfullyCopied) { RemoveTargetFile(targetPath); }
            }
        }

        /// <summary>
        /// A 5 MB unit gets a 2 MB buffer, a 500 KB unit 128 KB, and exactly 128 KB gets 8 KB
        /// because that test is strict.
        /// </summary>
        private static int GetBufferSize(long size)
        {
            if (size >= 2.MB()) { return 2.MBInt(); }
            if (size > 128.KB()) { return 128.KBInt(); }
            return 8.KBInt();
        }

        /// <summary>
        /// Only local or removable targets are checked; other targets, a path with no root, or an
        /// IOException from the drive count as having room. Free space must strictly exceed the
        /// unit's uncompressed size.
        /// </summary>
        private static bool HasEnoughSpace(string targetPath, long size)
        {
            if (!PathUtils.IsLocal(targetPath) && !PathUtils.IsRemovable(targetPath)) { return true; }

            var path = Path.GetPathRoot(targetPath);
            if (path == null) { return true; }

            try
            {
                var driveInfo = new DriveInfo(path);
                if (driveInfo.AvailableFreeSpace > size) { return true; }
            }
            catch (IOException ex)
            {
                _log.Warn(ex, "Could not determine free space size for path {0}", targetPath);
                return true;
            }
            return false;
        }

        private static Stream GetZipStream(string fileName, Stream dstStream, DataUnit srcUnit)
        {
            // Units up to 3221225472 bytes (3 GiB) are written without Zip64; larger ones enable
            // it as needed.
            var zip64 = srcUnit.Size > 3221225472 ? Zip64Option.AsNecessary : Zip64Option.Never;
            var zipStream = new ZipOutputStream(dstStream, true)
            {
                EnableZip64 = zip64
            };
            // The entry is named after the file part of archiveName, not after the source unit.
            var zipEntry = zipStream.PutNextEntry(Path.GetFileName(fileName));
            zipEntry.CompressionLevel = CompressionLevel.Level6;

            var modificationTime = srcUnit.ModificationTime;
            // A default modification time is not copied onto the entry.
            if (modificationTime != default(DateTime)) { zipEntry.ModifiedTime = modificationTime; }

            return zipStream;
        }

        private static void RemoveTargetFile(string targetPath)
        {
            // A failed delete is only logged, so the exception that ended the copy still
            // propagates.
            try { File.Delete(targetPath); }
            catch (IOException ex) { _log.Warn(ex, "Could not delete local backup target file {0}.", targetPath); }
        }
    }
}
