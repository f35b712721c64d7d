/*
 * Writes a decrypted download to a file path. Any existing file is removed once before the
 * download starts, and each attempt copies the decrypted stream from the base agent into a newly
 * created file.
 */
using VALSAFEN.Client.Core.Engines.Recovery.Exceptions;
using VALSAFEN.Client.Core.Web;
using System;
using System.IO;
using File = Alphaleonis.Win32.Filesystem.File;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public class DecryptToFileDownloadAgent : DownloadAgent
    {
        private readonly string _decryptedPath;

        public DecryptToFileDownloadAgent(string downloadUrl, string decryptedPath, IWebBinding webBinding, IRecoveryProcessor recoveryControl)
            : base(downloadUrl, webBinding, recoveryControl)
        {
            _decryptedPath = Guard.AgainstNullOrEmpty(decryptedPath, "decryptedPath");
        }

        protected override void InitBeforeDownload()
        {
            if (File.Exists(_decryptedPath))
            {
                Log.Info("File [{0}] already exists. Deleting existing file...", _decryptedPath);
                File.Delete(_decryptedPath);
            }
        }

        protected override void ProcessDecryptedStream(Stream stream)
        {
            var log = this.OperationOrLog;
            try
            {
                // FileMode.CreateNew throws if the file exists. InitBeforeDownload prevents that
                // for the first attempt, and on a failed attempt the catch below deletes the
                // partial file so a retry can create it again.
                using (Stream fs = new FileStream(_decryptedPath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                {
                    int byteCount;
                    var bytes = new byte[DownloadBufferSize];
                    while ((byteCount = stream.Read(bytes, 0, bytes.Length)) > 0)
                    {
                        fs.Write(bytes, 0, byteCount);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                File.Delete(_decryptedPath);

                // These two recovery exceptions are unwrapped so the base agent sees their type
                // directly; everything else is rethrown unchanged.
                if (e.InnerException is FileRecoveryFailedException ||
                    e.InnerException is RecoveryServerChangedException)
                {
                    throw e.InnerException;
                }
                throw;
            }
        }
    }
}
