using System;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.FileFolderPolicy;
using DorbeVex.Client.Library.Events.FileFolder;

namespace DorbeVex.Client.Library.Core.Backup.Statistics
{
    /// <summary>
    /// Online backup statistics that include retention policy results.
    /// </summary>
    public interface IOnlineBackupStatistics : IBackupStatistics, IDisposable
    {
        long FilesUnderRetentionPolicyCount { get; }

        long FilesUnderRetentionPolicySize { get; }

        /// <summary>
        /// For online backup implementation: returns collection with file infos defined under age or count retention policy        
        /// </summary>
        List<FileRetentionPolicyInfo> GetFilesToDelete();

        /// <summary>
        /// Gets files defined under age or count retention policy
        /// with locations where they were found before deletion
        /// </summary>
        List<KeyValuePair<string, FileDeletedByRetentionPolicyLocation>> GetDeletedFiles();
    }
}
