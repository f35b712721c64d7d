/*
 * Immutable snapshot of the bytes processed so far and the expected total, passed to Progress
 * handlers.
 */
namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public class DownloadProgress
    {
        public long Progress { get; }
        public long Total { get; }

        public DownloadProgress(long progress, long total)
        {
            Progress = progress;
            Total = total;
        }
    }
}
