using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.Client.Library
{
    // ReSharper disable InconsistentNaming
    public interface ICache : IDisposable
    {
        /// <summary>
        /// Marks the unit's cached state as confirmed.
        /// </summary>
        void Confirm(DataUnit unit);

        /// <summary>
        /// Return Delta or Baseline if new version of file exists in cache
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        DataUnit CreateDeltaOrBaseline(DataUnit unit);

        /// <summary>
        /// Return Baseline if new version of file exists in cache
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        DataUnit CreateBaseline(DataUnit unit);

        /// <summary>
        /// Clears cached state that is no longer needed.
        /// </summary>
        void Cleanup();

        /// <summary>
        /// Adds new record to dictionary (if it's a new version) or update id for the firstCachedUnit we have for the selected file.
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="hash"></param>
        /// <param name="id"></param>
        void Map(DataUnit unit, string hash, long id);

        /// <summary>
        /// Always replaces existing firstCachedUnit in memory with provided one
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="force"></param>
        void Keep(DataUnit unit, bool force = false);
        
        /// <summary>
        /// Drops the cached state for one unit, so its next backup is not based on it.
        /// </summary>
        void Invalidate(DataUnit unit);

        /// <summary>
        /// Local file paths currently known to the cache.
        /// </summary>
        IEnumerable<string> CachedFileNames { get; }

        /// <summary>
        /// Forget about specified files
        /// </summary>
        /// <param name="localFilePaths">Collection of local(!) files paths</param>
        void ForgetFiles(IReadOnlyCollection<string> localFilePaths);

        /// <summary>
        /// Forget about specified folders in the cache (so the folders will be not considered as removed)
        /// </summary>
        /// <param name="localFolderPaths">Collection of local(!) folders paths</param>
        void ForgetFolders(IReadOnlyCollection<string> localFolderPaths);
    }
}
