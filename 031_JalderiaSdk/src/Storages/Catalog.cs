/*
 * Presents one catalog of a Storage as a snapshot of a JalderiaDataCatalogInfo record, with every
 * read taken under the inherited Latch lock. The record is set in two ways.
 * CatalogCollection.Refresh assigns CatalogInfo for each catalog it enumerates, and Refresh here
 * fetches the record again by id through the storage's catalog manager. Replacing the record drops
 * the cached SessionCollection so it is rebuilt against the new data. Lineage and archive lists
 * are converted to SDK types each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalderia.Base.Storage;
using Jalderia.Base.Tracing;
using Jalderia.Common;
using System.Net.NetworkInformation;

namespace Jalderia.Sdk.Storages
{
    public sealed class Catalog : InfrastructureObject
    {
        private readonly Storage storage;

        private JalderiaDataCatalogInfo catalogInfo;
        /// <summary>
        /// Built on first read of Sessions and reset to null whenever CatalogInfo is replaced.
        /// </summary>
        private SessionCollection sessions;

        internal Catalog(Storage storage)
            : base(storage.Infrastructure)
        {
            this.storage = storage;
        }

        public DateTime CreationTime
        {
            get
            {
                lock (Latch)
                {
                    return catalogInfo.creationTime;
                }
            }
        }

        public Guid Id
        {
            get
            {
                lock (Latch)
                {
                    return catalogInfo.id;
                }
            }
        }

        public Guid OriginId
        {
            get
            {
                lock (Latch)
                {
                    return catalogInfo.OriginId;
                }
            }
        }

        public bool IsLockedForReading
        {
            get
            {
                lock (Latch)
                {
                    // State is a set of bit flags; a nonzero result of the AND means the Locked
                    // bit is set, whatever other bits are present.
                    return (catalogInfo.state & DataCatalogState.Locked) > 0;
                }
            }
        }

        public bool IsLockedForWriting
        {
            get
            {
                lock (Latch)
                {
                    // Same test as IsLockedForReading, but for the WriteLocked bit, so both can be
                    // true at once.
                    return (catalogInfo.state & DataCatalogState.WriteLocked) > 0;
                }
            }
        }

        public DateTime? LastSessionTime
        {
            get
            {
                lock (Latch)
                {
                    return catalogInfo.LastSessionTime;
                }
            }
        }

        public IEnumerable<PhysicalAddress> MacAddresses
        {
            get
            {
                lock (Latch)
                {
                    if (catalogInfo.properties.ContainsKey(DataCatalogProperties.MacAddresses))
                    {
                        // The property holds a string such as
                        // "00:11:22:33:44:55;66:77:88:99:AA:BB". Stripping colons gives
                        // "001122334455;66778899AABB", which splits into two hex entries.
                        var addressString = ((string)catalogInfo.properties[DataCatalogProperties.MacAddresses]).Replace(":", string.Empty);
                        var addrs = addressString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                        // Select is deferred, so each entry is parsed only when the caller
                        // enumerates. A malformed entry throws at that point, not here.
                        return addrs.Select(addr=>PhysicalAddress.Parse(addr));
                       
                    }

                    // A catalog without the property yields an empty sequence, never null.
                    return Enumerable.Empty<PhysicalAddress>();
                }
            }
        }

        public string Name
        {
            get
            {
                lock (Latch)
                {
                    return catalogInfo.name;
                }
            }
        }

        public SessionCollection Sessions
        {
            get
            {
                lock (Latch)
                {
                    // One SessionCollection is kept per catalog record; creating it inside the
                    // lock keeps concurrent readers from building two.
                    if (sessions == null)
                        sessions = new SessionCollection(this);
                    return sessions;
                }
            }
        }

        public long Size
        {
            get
            {
                lock (Latch)
                {
                    return catalogInfo.Size;
                }
            }
        }

        public Storage Storage
        {
            get
            {
                lock (Latch)
                {
                    return storage;
                }
            }
        }

        public DataCatalogState State
        {
            get
            {
                lock (Latch)
                {
                    // This goes through the CatalogInfo property, which takes Latch again; C#
                    // locks are reentrant on the same thread, so this does not block.
                    return CatalogInfo.state;
                }
            }
        }

        public CheckCode CheckResult
        {
            get
            {
                lock (Latch)
                {
                    return CatalogInfo.checkResult;
                }
            }
        }

        public IEnumerable<LineageStorage> LineageStorages
        {
            get
            {
                lock (Latch)
                {
                    // The mapping is deferred, so every enumeration creates fresh LineageStorage
                    // objects from the record held at that time.
                    return catalogInfo.LineageStorages.Select(FromCommonLineageStorage);
                }
            }
        }

        /// <summary>
        /// получить информацию об архивных копиях данного каталога
        /// </summary>
        public IEnumerable<ArchiveCatalog> ArchiveCatalogs
        {
            get
            {
                lock (Latch)
                {
                    return catalogInfo.ArchiveCatalogList.Select(FromCommonArchiveCatalog);
                }
            }
        }

        internal JalderiaDataCatalogInfo CatalogInfo
        {
            get
            {
                lock (Latch)
                {
                    return catalogInfo;
                }
            }
            set
            {
                lock (Latch)
                {
                    catalogInfo = value;
                    // Sessions belong to the old record, so the cache is cleared and rebuilt on
                    // the next Sessions read.
                    sessions = null;
                }
            }
        }



        public override void Refresh()
        {
            lock (Latch)
            {
                // Only the id is filled in; GetCatalog receives the record by ref and fills in the
                // rest.
                JalderiaDataCatalogInfo catalogInfoInternal = new JalderiaDataCatalogInfo() { id = this.Id }
                ;
                // If the catalog is not found, the exception text uses the name and id from the
                // record still held, and that record stays in place.
                if (!((IJalderiaDataCatalogManager)this.Storage.JalderiaStorage).GetCatalog(ref catalogInfoInternal))
                    throw new InvalidOperationException(string.Format("Cannot read catalog data, object is not found, catalog name:{0}, id:{1}", this.Name, this.Id));

                // Assigning through the property, rather than the field, also clears the cached
                // sessions.
                this.CatalogInfo = catalogInfoInternal;
            }
        }

        // utility
        private LineageStorage FromCommonLineageStorage(Jalderia.Common.LineageStorage lineageStorage)
        {
            // The storage's StorageId and StorageName become Id and Name on the SDK object.
            return new LineageStorage
                {
                    Address = lineageStorage.Address,
                    Id = lineageStorage.StorageId,
                    MediumType = lineageStorage.MediumType,
                    Name = lineageStorage.StorageName
                };
        }

        // utility
        private ArchiveCatalog FromCommonArchiveCatalog(Jalderia.Common.ArchiveCatalog catalog)
        {
            return new ArchiveCatalog 
            { 
                 ArchiveCatalogId = catalog.ArchiveCatalogId,
                 ArchiveStorage = FromCommonLineageStorage(catalog.ArchiveStorage),
                 Error = catalog.Error,
                 ModificationTime = catalog.ModificationTime,
                 SourceCatalogId = catalog.SourceCatalogId,
                 State = catalog.State,
                 TaskId = catalog.TaskId
            };
        }

    }
}
