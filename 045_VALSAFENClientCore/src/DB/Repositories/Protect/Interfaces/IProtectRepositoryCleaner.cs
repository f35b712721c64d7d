/*
 * A disposable deleter for protect records. Each method returns an int count.
 */
using System;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces
{
    public interface IProtectRepositoryCleaner : IDisposable
    {
        /// <summary>
        /// toSkip is optional and defaults to null.
        /// </summary>
        int Delete(IReadOnlyCollection<string> toDelete, IReadOnlyCollection<string> toSkip = null);

        int DeleteFiles(IReadOnlyCollection<string> files, bool ignoreDeletedByPolicies);

        int DeleteFilesInsideFolders(IReadOnlyCollection<string> folders, bool ignoreDeletedByPolicies);

        /// <summary>
        /// Unlike DeleteFilesInsideFolders, this recursive variant takes no ignoreDeletedByPolicies
        /// flag.
        /// </summary>
        int DeleteFilesInsideFoldersRecursive(IReadOnlyCollection<string> folders);
    }
}
