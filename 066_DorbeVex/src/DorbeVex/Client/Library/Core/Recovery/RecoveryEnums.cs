/*
 * Result and item-kind enums for recovery: the outcome of a data refresh or a download, and
 * whether an item is a baseline, an increment or a single file.
 */
using DorbeVex.Client.Library.Backup;
using DorbeVex.Client.Library.Core.FileSystem;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Library.Core;

namespace DorbeVex.Client.Library.Core.Recovery
{
    public enum RefreshDataResult
    {
        Cancelled,
        Success,
        Login,
        Busy,
        Error
    }

    public enum RecoveryItemType
    {
        Unknown,
        BaseLine,
        Increment,
        OneFile
    }

    public enum DownloadResult
    {
        Successfully,
        Aborted,
        ServerError,
        UsageError
    }
}
