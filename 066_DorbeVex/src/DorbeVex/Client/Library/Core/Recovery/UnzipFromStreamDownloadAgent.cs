/*
 * Supplies the ProcessDecryptedStream step of DownloadAgent by extracting the decrypted stream as
 * a zip archive while it is read. The files go straight into dirUncompress with no temporary file.
 */
using System;
using System.IO;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Client.Core.Engines.Recovery;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public class UnzipFromStreamDownloadAgent : DownloadAgent
    {
        private readonly string dirUncompress;

        #region Ctors
        public UnzipFromStreamDownloadAgent(string downloadUrl, string dirUncompress, IWebBinding webBinding, IRecoveryProcessor recoveryProcessor) : base(downloadUrl, webBinding, recoveryProcessor)
        {
            this.dirUncompress = Guard.AgainstNullOrEmpty(dirUncompress, "dirUncompress");
        }
        #endregion Ctors

        /// <summary>
        /// The archiver reads the stream itself; the target directory was checked non-empty in the
        /// constructor.
        /// </summary>
        protected override void ProcessDecryptedStream(Stream stream)
        {
            (new RealTimeZipArchiver()).ExtractFromStream(stream, dirUncompress, 0L);
        }
    }
}
