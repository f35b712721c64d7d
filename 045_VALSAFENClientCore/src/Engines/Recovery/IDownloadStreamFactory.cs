/*
 * Opens a stream for a URL and reports through IsFromCache whether it was cached.
 */
using System.IO;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public interface IDownloadStreamFactory
    {
        Stream GetDownloadStream(string url);

        bool IsFromCache { get; }
    }
}
