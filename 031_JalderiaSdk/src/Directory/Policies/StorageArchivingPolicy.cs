using System;
using System.Collections.Generic;
using System.Linq;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Storages;
using Jalderia.Sdk.Tasks;
using Jalderia.Sdk.Directory;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Class which represents object with information about links between storages and archive storages for current archive policy.
    /// </summary>
    public sealed class StorageArchivingObject
    {
        /// <summary>
        /// Creates a new storage archiving object for target storage and archive storage.
        /// </summary>
        /// <param name="sourceStorage">Storage to archive.</param>
        /// <param name="archiveStorage">Storage with archiving data.</param>
        public StorageArchivingObject(Storage sourceStorage, Storage archiveStorage)
        {
            // Both storages are required because the policy rule stores their ids.
            if (sourceStorage == null)
                throw new ArgumentNullException("sourceStorage");
            if (archiveStorage == null)
                throw new ArgumentNullException("archiveStorage");

            SourceStorage = sourceStorage;
            ArchiveStorage = archiveStorage;
        }

        /// <summary>
        /// Creates a new storage archiving object for target storage and archive storage.
        /// </summary>
        /// <param name="sourceStorage">Storage to archive.</param>
        /// <param name="sourceCatalogs">Collection of sub-catalogs which should be archived (should belongs to sourceStorage).</param>
        /// <param name="archiveStorage">Storage with archiving data.</param>
        public StorageArchivingObject(Storage sourceStorage, IEnumerable<Catalog> sourceCatalogs, Storage archiveStorage)
            : this(sourceStorage, archiveStorage)
        {
            if (sourceCatalogs == null)
                throw new ArgumentNullException("sourceCatalogs");

            // Catalogs are compared to the storage by reference. An empty sequence passes, but
            // SourceCatalogs then stays empty rather than null.
            if (sourceCatalogs.Any(sourceCatalog => sourceCatalog.Storage != sourceStorage))
                throw new ArgumentException("All catalogs must belongs to storage", "sourceCatalogs");

            // Takes a snapshot of the catalogs so later changes to the caller's sequence do not
            // affect this object.
            SourceCatalogs = sourceCatalogs.ToArray();
        }

        /// <summary>
        /// Gets source storage to archive.
        /// </summary>
        public Storage SourceStorage { get; private set; }

        /// <summary>
        /// Gets storage with archive.
        /// </summary>
        public Storage ArchiveStorage { get; private set; }

        /// <summary>
        /// Gets collection of source catalogs which should be archived or null if whole storage should be archived.
        /// </summary>
        public IEnumerable<Catalog> SourceCatalogs { get; private set; }
    }

    /// <summary>
    /// Class represents Storage Archiving Policy.
    /// </summary>
    public sealed class StorageArchivingPolicy : Policy
    {
        #region Static Constructor

        static StorageArchivingPolicy()
        {
            InfrastructureObservableObject.AddRaisedProperties(typeof(StorageArchivingPolicy));
        }

        #endregion

        public StorageArchivingPolicy(Infrastructure infrastructure)
            : base(infrastructure, JalderiaPolicyType.StorageArchiving, true)
        {
            // Unlike log collection, archiving is tied to the storage archiving component flag.
            ComponentId = JalderiaComponentFlag.NBaseStorageArchiving;
        }

        /// <summary>
        /// Used when loading an existing policy. The public constructor runs first, then the stored
        /// policy info replaces the defaults.
        /// </summary>
        internal StorageArchivingPolicy(Infrastructure infrastructure, JalderiaPolicyInfo info)
            :this(infrastructure)
        {
            PolicyInfo = info;
        }


        #region Public Interface

        ///<summary>
        /// Collection of storages to archive and corresponding information about archive storages to which data will be archived.
        ///</summary>
        [RaisedProperty]
        public IEnumerable<StorageArchivingObject> Storages
        {
            get
            {
                lock (SyncRoot)
                {
                    // This is an iterator, so the lock is held only while the sequence is being
                    // enumerated, not when the getter is called.
                    var archivingRules = GetMultipleRuleRawValues<JalderiaArchiveStorageRule>(JalderiaPolicyRuleType.StorageArchivingParams);
                    foreach (var archivingRule in archivingRules)
                    {
                        var sourceStorage = Infrastructure.Storages.FirstOrDefault(storage => storage.Id == archivingRule.storageId);
                        var archiveStorage = Infrastructure.Storages.FirstOrDefault(storage => storage.Id == archivingRule.archiveStorageId);
                        if (sourceStorage == null || archiveStorage == null)
                            continue;

                        var sourceCatalogs = Enumerable.Empty<Catalog>();
                        // Catalog filtering applies only when ids were stored and the source
                        // storage still exists. Ids that match no current catalog are dropped.
                        if (archivingRule.catalogIds != null && archivingRule.catalogIds.Any() && sourceStorage != null)
                        {
                            sourceCatalogs = sourceStorage.Catalogs.Where(catalog => archivingRule.catalogIds.Contains(catalog.Id));
                        }

                        // If none of the stored catalog ids resolve, the object falls back to the
                        // whole storage. Rules whose storages no longer exist are skipped above.
                        yield return sourceCatalogs.Any() 
                            ? new StorageArchivingObject(sourceStorage, sourceCatalogs, archiveStorage) 
                            : new StorageArchivingObject(sourceStorage, archiveStorage);
                    }
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    // A null value clears the rule.
                    if (value == null)
                        SetMultipleRuleRawValues<StorageArchivingObject>(JalderiaPolicyRuleType.StorageArchivingParams, value);
                    else
                        SetMultipleRuleRawValues<JalderiaArchiveStorageRule>(JalderiaPolicyRuleType.StorageArchivingParams,
                                                                        value.Select(v =>
                                                                               new JalderiaArchiveStorageRule
                                                                               {
                                                                                   storageId = v.SourceStorage.Id,
                                                                                   archiveStorageId = v.ArchiveStorage.Id,
                                                                                   catalogIds = v.SourceCatalogs == null ? null
                                                                                       : v.SourceCatalogs.Select(catalog => catalog.Id).ToArray().Any()
                                                                                           ? v.SourceCatalogs.Select(catalog => catalog.Id).ToArray()
                                                                                           : null
                                                                               })); ;

                    IsDirty = true;
                    // Unlike the other setters, the notification here is raised inside the lock.
                    NotifyPropertyChanged("Storages");
                }
            }
        }


        ///<summary>
        /// Archives storages if true only after backup complete successfully, otherwise archives all specified backup sessions.
        ///</summary>
        [RaisedProperty]
        public bool ArchiveAfterComplete
        {
            get
            {
                lock (SyncRoot)
                {
                    // The mode is stored as the presence or absence of a rule, not as a value.
                    // Setting it to false removes the rule.
                    return GetRuleExistence(JalderiaPolicyRuleType.StorageArchivingMode);
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    SetRuleExistence(JalderiaPolicyRuleType.StorageArchivingMode, value);
                    IsDirty = true;
                }

                NotifyPropertyChanged("ArchiveAfterComplete");
            }
        }

        #endregion
    }
}
