using System;
using System.Collections.Generic;
using System.Linq;

using Jalderia.Base.Storage;

using Jalderia.Sdk.Storages;
using IntegrityCheckMode = Jalderia.Common.CheckIntegrityMode;

namespace Jalderia.Sdk.Directory.Policies
{
    ///<summary>
    /// Class which represents object with information about links between catalogs/sessions and chain integrity checking mode for current policy.
    ///</summary>
    public sealed class StorageIntegrityCheckObject
    {
        /// <summary>
        /// Creates a new storage integrity check object with chain and content checking mode.
        /// </summary>
        public StorageIntegrityCheckObject()
            : this(IntegrityCheckMode.ChainAndContent)
        {
        }

        /// <summary>
        /// Creates a new storage integrity check object with the given checking mode.
        /// </summary>
        public StorageIntegrityCheckObject(IntegrityCheckMode mode)
        {
            Mode = mode;
        }
        
        /// <summary>
        /// Creates a new storage integrity check object for target sessions with target chain integrity checking mode.
        /// </summary>
        /// <param name="catalog">Source catalog.</param>
        /// <param name="sessions">Collection of sub-sessions which chain integrity should be checked (should belongs to catalog).</param>
        /// <param name="mode">Sessions chain integrity checking mode.</param>
        /// <param name="useHash">Flags for hash calculating and checking.</param>
        public StorageIntegrityCheckObject(Catalog catalog, IEnumerable<Session> sessions, IntegrityCheckMode mode, bool useHash = false)
            : this(catalog, mode, useHash)
        {
            if (sessions == null)
                throw new ArgumentNullException("sessions");

            // Sessions are compared to the catalog by reference. An empty sequence is accepted.
            if (sessions.Any(session => session.Catalog != catalog))
                throw new ArgumentException("All session must belongs to catalog parameter", "sessions");

            // Takes a snapshot of the sessions. When this constructor is not used, Sessions stays
            // null, meaning the whole catalog.
            Sessions = sessions.ToArray();

        }

        /// <summary>
        /// Creates a new storage integrity check object for target catalog with target chain integrity checking mode.
        /// </summary>
        /// <param name="catalog">Catalog which chain integrity should be checked.</param>
        /// <param name="mode">Catalog chain integrity checking mode.</param>
        /// <param name="useHash">Flags for hash calculating and checking.</param>
        public StorageIntegrityCheckObject(Catalog catalog, IntegrityCheckMode mode, bool useHash = false)
        {
            // Constructors given a catalog end up here, so a catalog is required.
            if (catalog == null)
                throw new ArgumentNullException("catalog");

            Catalog = catalog;
            Mode = mode;
            UseHash = useHash;
        }

        /// <summary>
        /// Gets catalog which chain integrity should be checked.
        /// </summary>
        public Catalog Catalog { get; internal set; }

        /// <summary>
        /// Gets collection of sub-sessions which chain integrity should be checked.
        /// </summary>
        public IEnumerable<Session> Sessions { get; internal set; }

        /// <summary>
        /// Gets chain integrity checking mode.
        /// </summary>
        public IntegrityCheckMode Mode { get; internal set; }

        /// <summary>
        /// Gets flags for hash calculating and checking.
        /// </summary>
        public bool UseHash { get; internal set; }
    }
}
