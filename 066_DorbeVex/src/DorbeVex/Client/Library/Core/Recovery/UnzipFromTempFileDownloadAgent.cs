/*
 * Recovers a zipped item by first decrypting the whole download into a temporary file, then
 * extracting that archive's first entry into the target directory. DownloadInternal drives the
 * sequence through a nested DecryptToFileDownloadAgent and relays its progress as this agent's
 * own. It deletes the temporary file whether or not the steps succeed, so the stream hook of the
 * base class is not used.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Ionic.Zip;
using Operations;
using Operations.Logger;
using Resources = VALSAFEN.Client.Core.Properties.Resources;
using VALSAFEN.Client.Core.Web;
using DorbeVex.Common;
using VALSAFEN.Client.Core.Engines.Recovery;
using Path = Alphaleonis.Win32.Filesystem.Path;
using File = Alphaleonis.Win32.Filesystem.File;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public class UnzipFromTempFileDownloadAgent : DownloadAgent
    {
        private readonly string dirUncompress;

        #region Ctors
        public UnzipFromTempFileDownloadAgent(string downloadUrl, string dirUncompress, IWebBinding webBinding, IRecoveryProcessor recoveryProcessor) : base(downloadUrl, webBinding, recoveryProcessor)
        {
            this.dirUncompress = Guard.AgainstNullOrEmpty(dirUncompress, "dirUncompress");
        }
        #endregion Ctors

        /// <summary>
        /// Returns true with realException left null; failures in download or extraction propagate
        /// as exceptions after the temporary file is removed.
        /// </summary>
        protected override bool DownloadInternal(ICryptoTransform decryptor, out Exception realException)
        {
            realException = null;
            using (var op = this.Operation())
            {
                // The temp file goes into the context's temp directory when there is a context
                // with one set, otherwise into the system temp path. Its 32-hex-digit GUID name
                // keeps concurrent downloads from colliding.
                string tempFilePath = Path.Combine(
                                        (Context != null ? Context.TempDirectory : null) ?? Path.GetTempPath(),
                                        Guid.NewGuid().ToString("N"));
                try
                {
                    //recover from fail-over server can't be guranteed, because the encrypted key uploaded to web service may be too old
                    //therefore don't use fail-over server for file download in order to keep the workload stays on the main server
                    var webBinding = TurnOffFailOverRecovery || WS.Binding == null ? null : WS.Binding;
                    var decryptAgent = new DecryptToFileDownloadAgent(DownloadUrl, tempFilePath, webBinding, RecoveryProcessor);
                    try
                    {
                        // The handler is attached only for this download and is detached in
                        // finally even if the download throws.
                        decryptAgent.Progress += OnDecryptProgress;
                        decryptAgent.Download(decryptor);
                    }
                    finally
                    {
                        decryptAgent.Progress -= OnDecryptProgress;
                    }
                    if (RecoveryProcessor != null)
                        RecoveryProcessor.OnOperation(Resources.RecoveryProcessor_Extracting);
                    // Extraction starts only after the whole file has been decrypted. Only the
                    // first entry is written, existing files are overwritten silently, and an
                    // archive without entries writes nothing.
                    using (var zip = ZipFile.Read(tempFilePath))
                    {
                        var ze = zip.Entries.FirstOrDefault();
                        if (ze != null)
                            ze.Extract(dirUncompress, ExtractExistingFileAction.OverwriteSilently);
                    }

                }
                finally
                {
                    //remove if it can
                    try
                    {
                        // Runs after success or failure; a failed delete is logged as a warning
                        // and does not replace an exception already in flight.
                        File.Delete(tempFilePath);
                    }
                    catch (Exception ex)
                    {
                        op.Warn(ex, "Can't delete file \"" + tempFilePath + "\"");
                    }
                }
                return true;
            };
        }

        protected override void ProcessDecryptedStream(Stream stream)
        {
            // DownloadInternal bypasses the stream path by writing to a temporary file, so this
            // hook is unsupported.
            throw new NotSupportedException();
        }

        private void OnDecryptProgress(DownloadProgress progress)
        {
            // Forwards the nested agent's progress and total unchanged.
            OnProgress(progress.Progress, progress.Total);
        }

    }
}
