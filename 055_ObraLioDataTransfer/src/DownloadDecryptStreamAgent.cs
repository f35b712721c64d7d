using System.IO;
using Ionic.Zip;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Web;

namespace DorbeVex.Client.Library.Core.Recovery
{
    /// <summary>
    /// Downloads and decrypts one stored file for a reader on another thread and unzips its single
    /// entry, as a restore does: CurrentStream holds the file's own bytes, set at its start once
    /// the whole content has been read.
    /// </summary>
    public class DownloadDecryptStreamAgent : DownloadAgent
    {
        public DownloadDecryptStreamAgent(string downloadUrl, IWebBinding webBinding)
            : base(downloadUrl, webBinding, null)
        {
        }

        public Stream CurrentStream { get; private set; }

        protected override void ProcessDecryptedStream(Stream stream)
        {
            var zipped = new MemoryStream();
            stream.CopyTo(zipped, DownloadBufferSize);
            zipped.Position = 0;
            var content = new MemoryStream();
            using (var zip = new ZipInputStream(zipped))
            {
                zip.GetNextEntry();
                zip.CopyTo(content, DownloadBufferSize);
            }
            content.Position = 0;
            CurrentStream = content;
        }
    }
}
