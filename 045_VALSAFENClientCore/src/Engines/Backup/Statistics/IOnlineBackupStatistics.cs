/*
 * Online backup statistics extended with retention: the count and size of files under the
 * retention policy, the files due for deletion, and the deleted files, each keyed by a string and
 * paired with a local or cloud location.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy;
using VALSAFEN.Client.Core.Events.FileFolder;

namespace VALSAFEN.Client.Core.Engines.Backup.Statistics
{
    public interface IOnlineBackupStatistics : IBackupStatistics
    {
        long FilesUnderRetentionPolicyCount { get; }
        long FilesUnderRetentionPolicySize { get; }

        List<FileRetentionPolicyInfo> GetFilesToDelete();
        List<KeyValuePair<string, FileDeletedByRetentionPolicyLocation>> GetDeletedFiles();
    }
}
