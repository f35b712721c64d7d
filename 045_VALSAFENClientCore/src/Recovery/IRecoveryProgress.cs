namespace VALSAFEN.Client.Core.Recovery
{
    /// <summary>
    /// Reports recovery progress for one file in bytes.
    /// </summary>
    public interface IRecoveryProgress
    {
        void OnProgressRecovery(RecoveryDownloadInfo info, long current, long total);
    }
}
