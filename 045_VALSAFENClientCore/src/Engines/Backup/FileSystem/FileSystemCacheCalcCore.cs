using System;

namespace VALSAFEN.Client.Core.Engines.Backup.FileSystem
{
    //!!! This class should be AppDomain agnostic
    public class FileSystemCacheCalcCore : FileSystemCacheCalcBase
    {
        /// <summary>
        /// The calculation here never retries.
        /// </summary>
        protected override bool IsNeedRetry() => false;
    }
}
