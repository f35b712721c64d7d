/*
 * A size calculator restarted with a protect manager. It reports whether it is running through
 * both a property and an event, and returns its totals as long values.
 */
using System;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Engines.Backup.FileSystem
{
    public interface IFileSystemCacheCalc
    {
        bool IsRunning { get; }

        event Action<bool> OnRunning;

        void ReStartCalc(IProtectManager protectManager);

        long TotalSize();

        long Calc(List<string> folderList, List<string> filesList);
    }
}
