using System.IO;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Web;

namespace DorbeVex.Client.Library.Core.Recovery
{
    /// <summary>
    /// Downloads and decrypts one stored file for a reader on another thread: CurrentStream is
    /// set, at its start, once the whole decrypted content has been read.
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
            var content = new MemoryStream();
            stream.CopyTo(content, DownloadBufferSize);
            content.Position = 0;
            CurrentStream = content;
        }
    }
}
