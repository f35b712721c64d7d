/*
 * Declares the recovery callbacks for finishing, progress and errors, together with the enums they
 * carry. These enums cover how a recovery ended, which named stage is running (web service,
 * download, decrypt, uncompress, merge, replace), and which stage failed.
 */
namespace DorbeVex.Client.Library.Core.Recovery
{
    public delegate void FinishRecoverHandler(object sender, FinishRecoverEventArgs args);
    public delegate void RecoveryProgressHandler(object sender, RecoveryProgressEventArgs args);
    public delegate void RecoveryErrorHandler(object sender, RecoveryErrorEventArgs args);
    
    public enum RecoverResult
    {
        Successfully,
        Aborted,
        FatalError
    }

    public enum RecoveryProgressStep
    {
        WorkWS,
        DownloadItem,
        DecryptItem,
        UncompressItem,
        MergingBaseIncrementItem,
        ReplaceItem
    }

    public enum RecoveryErrorType
    {
        General,
        Unknown,
        WS,
        Download,
        Decrypt,
        Uncompress,
        Merging,
        ClearFolder,
        ReplaceFile
    }
}
