/*
 * Extracts a zip archive from a local backup file to a destination path, reading through a
 * RecoverableFileStream that the caller can pause, resume or cancel. Progress events from the
 * stream are throttled to at most one per second. The last held-back event is sent after
 * extraction so the final count still arrives. Cancellation resumes and closes the source stream,
 * and any exception raised then is logged as a cancellation rather than thrown.
 */
using System;
using System.IO;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using Ionic.Zip;
using Ionic.Zlib;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.SharedEverywhere;
using Xceed.Zip.ReaderWriter;

namespace VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl
{
    public class LocalFileDownloader : Logged<LocalFileDownloader>
    {
        public static void RecoverFile(string sourcePath, string destinationPath,
                                       CancellationToken token,
                                       LocalBackupChanged localBackupChanged = null,
                                       LocalBackupBytesRead localBackupBytesRead = null)
        {
            // MinValue lets the first read event pass the throttle.
            var lastSent = DateTime.MinValue;
            BytesReadEventArgs lastNotSent = null;

            void HandleBytesRead(object s, BytesReadEventArgs args)
            {
                // With events at 0 ms, 400 ms and 1100 ms, the first and third are raised; the
                // second waits in lastNotSent until the third replaces it.
                if (DateTime.UtcNow - lastSent >= TimeSpan.FromMilliseconds(1000))
                {
                    lastSent = DateTime.UtcNow;
                    lastNotSent = null;
                    localBackupBytesRead?.Raise(args);
                }
                else { lastNotSent = args; }
            }

            // The license key is set only when none is set yet.
            InitUnzipLicenser();
            using (var srcStream = new RecoverableFileStream(() => Alphaleonis.Win32.Filesystem.File.Open(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read), token))
            {
                // The registration is disposed when this block ends, so cancelling afterwards no
                // longer touches the stream.
                using (token.Register(() => CancelHandler(srcStream)))
                {
                    srcStream.BytesRead += HandleBytesRead;
                    try
                    {
                        // The Resume state resumes reading; every other state pauses it.
                        localBackupChanged?.Subscribe(
                            args =>
                            {
                                if (args == LocalBackupState.Resume) { srcStream.Resume(); }
                                else { srcStream.Pause(); }
                            });
                        var archiver = new RealTimeZipArchiver();
                        // Blocks until extraction ends; the stream's read events drive
                        // HandleBytesRead throughout.
                        archiver.ExtractFromStream(srcStream, destinationPath, 0L);
                        var bytesReadArgs = lastNotSent;
                        if (bytesReadArgs != null && localBackupBytesRead != null)
                        {
                            localBackupBytesRead.Raise(bytesReadArgs);
                        }
                    }
                    catch (Exception)
                    {
                        // Closing the stream from CancelHandler makes the archiver fail; that
                        // failure is swallowed only when the token is cancelled.
                        if (token.IsCancellationRequested)
                        {
                            StaticLog.Info("Unzip cancelled.");
                        }
                        else { throw; }
                    }
                    finally { srcStream.BytesRead -= HandleBytesRead; }
                }
            }
        }

        /// <summary>
        /// Resume comes first, so a read held in the pause loop can leave it and run into the
        /// closed stream.
        /// </summary>
        private static void CancelHandler(RecoverableFileStream stream)
        {
            if (stream == null) { return; }
            stream.Resume();
            stream.Close();
        }

        private static void InitUnzipLicenser()
        {
            if (string.IsNullOrEmpty(Licenser.LicenseKey))
            {
                Licenser.LicenseKey = StringEncryptionStrong.Decrypt("YOUR_ENCRYPTED_ZIP_LICENSE_KEY", null);
            }
        }
    }
}
