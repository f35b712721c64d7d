/*
 * Fail resolver that turns shared caching off permanently after the first reported failure.
 */
using System;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public class NoMercyFailResolver : ISharedCacheBackupFailResolver
    {
        private bool _isDisabled;

        public bool IsSharedCacheEnabled => !_isDisabled;

        public void ReportSharedCacheBackupResult(long fileSize, TimeSpan totalWriteTime, Exception exception)
        {
            // Size and write time are ignored. A null exception leaves the flag as it is, and once
            // set it never resets.
            _isDisabled = _isDisabled || exception != null;
        }
    }
}
