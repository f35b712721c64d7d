/*
 * Contract for deciding whether shared-cache backups stay enabled, given the outcome of each
 * backup write.
 */
using System;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public interface ISharedCacheBackupFailResolver
    {
        bool IsSharedCacheEnabled { get; }

        void ReportSharedCacheBackupResult(long fileSize, TimeSpan writeTime, Exception exception);
    }
}
