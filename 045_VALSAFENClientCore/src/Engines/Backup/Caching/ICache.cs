/*
 * A disposable cache of files per data unit. Units can be turned into deltas or baselines,
 * confirmed, kept, invalidated or mapped to a hash and an id, and they are forgotten by file or
 * folder path. There are several separate cleanup entry points.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public interface ICache: IDisposable
    {
        void Confirm(DataUnit unit);
        /// <summary>
        /// Returns a DataUnit that is either a delta or a baseline for the given unit.
        /// </summary>
        DataUnit CreateDeltaOrBaseline(DataUnit unit);

        DataUnit CreateBaseline(DataUnit unit);

        void Cleanup();
        void Map(DataUnit unit, string hash, long id);

        /// <summary>
        /// force is optional and defaults to false.
        /// </summary>
        void Keep(DataUnit unit, bool force = false);

        void Invalidate(DataUnit unit);

        IEnumerable<string> CachedFileNames { get; }

        void ForgetFiles(IReadOnlyCollection<string> localFilePaths);

        void ForgetFolders(IReadOnlyCollection<string> localFolderPaths);

        IDeltaFactoryResolver DeltaFactoryResolver { get; }
        void CleanupTempFolder();
        void CleanupOrphanedCache();
    }
}
