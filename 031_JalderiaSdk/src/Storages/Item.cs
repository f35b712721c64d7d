/*
 * Wraps one stored data item of a session as a read-only view over a JalderiaDataItemInfo record,
 * taking its catalog from the session. Every getter reads that record under SyncRoot. The parent
 * item and the stream collection are built lazily and cached. Assigning a new record through
 * ItemInfo drops both caches, so they are rebuilt from the new data on next access. Refresh
 * fetches a fresh record from storage by id and installs it through that same setter. The Volume
 * getter derives disk details from volume metadata stored in the record's property map.
 */
using System;
using System.Linq;

using Jalderia.Common;
using Jalderia.Sdk.FileSystem;

namespace Jalderia.Sdk.Storages
{
    /// <summary>
    /// Represents the data item.
    /// </summary>
    public sealed class Item : CatalogObject
    {
        /// <summary>
        /// The owning session; its catalog is passed to the base class, and Parent searches its
        /// items.
        /// </summary>
        private readonly Session session;

        /// <summary>
        /// The record every getter reads. It is replaced as a whole only through the ItemInfo
        /// setter, never field by field.
        /// </summary>
        private JalderiaDataItemInfo itemInfo;

        /// <summary>
        /// Lazily resolved cache for Parent. It is reset to null whenever ItemInfo is assigned.
        /// </summary>
        private Item parent;
        /// <summary>
        /// Lazily created cache for Streams. It is reset to null whenever ItemInfo is assigned.
        /// </summary>
        private StreamCollection streams;

        /// <summary>
        /// The record is not supplied here, so callers assign ItemInfo right after construction, as
        /// ItemCollection.Refresh does.
        /// </summary>
        internal Item(Session session)
            : base(session.Catalog)
        {
            this.session = session;
        }

        #region Public Properties

        /// <summary>
        /// Gets the completion time of data saving.
        /// </summary>
        public override DateTime? CompletionTime
        {
            get
            {
                lock (SyncRoot)
                {
                    // Gives null for an item that is not completed, whatever completionTime holds.
                    // The nested lock taken by IsCompleted is allowed because C# locks are
                    // reentrant for the same thread.
                    return IsCompleted ? (DateTime?)itemInfo.completionTime : null;
                }
            }
        }

        /// <summary>
        /// Gets the item creation time.
        /// </summary>
        public override DateTime CreationTime
        {
            get
            {
                lock (SyncRoot)
                {
                    return itemInfo.creationTime;
                }
            }
        }

        /// <summary>
        /// Gets the item id.
        /// </summary>
        public override Guid Id
        {
            get
            {
                lock (SyncRoot)
                {
                    return itemInfo.id;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the data item is currently archived (is located on the archive storage).
        /// </summary>
        public override bool IsArchived
        {
            get
            {
                lock (SyncRoot)
                {
                    return itemInfo.archived;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether data saving is complete.
        /// </summary>
        public override bool IsCompleted
        {
            get
            {
                lock (SyncRoot)
                {
                    return itemInfo.completed;
                }
            }
        }

        /// <summary>
        /// Gets the item type.
        /// </summary>
        public Base.Storage.DataItemType ItemType
        {
            get
            {
                lock (SyncRoot)
                {
                    return itemInfo.type;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether full backup.
        /// </summary>
        public bool IsFullBackup
        {
            get
            {
                lock (SyncRoot)
                {
                    // True only for BackupType.Full. Every other backup type reads as false.
                    return itemInfo.BackupType == Base.Storage.BackupType.Full;
                }
            }
        }

        /// <summary>
        /// Gets the item metadata pathname.
        /// </summary>
        public string MetadataPathname
        {
            get
            {
                lock (SyncRoot)
                {
                    return itemInfo.MetadataPathname;
                }
            }
        }

        /// <summary>
        /// Gets the item name.
        /// </summary>
        public string Name
        {
            get
            {
                lock (SyncRoot)
                {
                    return itemInfo.name;
                }
            }
        }

        /// <summary>
        /// Gets the item checking result.
        /// </summary>
        public Base.Storage.CheckCode CheckResult
        {
            get
            {
                lock (SyncRoot)
                {
                    // Reads through the ItemInfo property rather than the field. The result is the
                    // same record, and the second lock is reentrant.
                    return ItemInfo.CheckResult;
                }
            }
        }

        /// <summary>
        /// Gets the parent item.
        /// </summary>
        public Item Parent
        {
            get
            {
                lock (SyncRoot)
                {
                    // The lookup happens only when nothing is cached and the record names a
                    // parent. An empty parentId means the item has no parent, so null is returned.
                    if (this.parent == null &&
                        itemInfo.parentId != Guid.Empty)
                    {
                        // First throws InvalidOperationException if no item in the session has the
                        // parent's id. The match is cached until the next ItemInfo assignment.
                        this.parent = Session.Items.First(item => item.Id == itemInfo.parentId);
                    }
                    return this.parent;
                }
            }
        }

        /// <summary>
        /// Gets the logical path to the object.
        /// </summary>
        public string[] Path
        {
            get
            {
                lock (SyncRoot)
                {
                    return itemInfo.path;
                }
            }
        }

        /// <summary>
        /// Gets the item session.
        /// </summary>
        public Session Session
        {
            get
            {
                lock (SyncRoot)
                {
                    return this.session;
                }
            }
        }

        /// <summary>
        /// Gets the item size.
        /// </summary>
        public override long Size
        {
            get
            {
                lock (SyncRoot)
                {
                    return itemInfo.Size;
                }
            }
        }

        /// <summary>
        /// Gets the streams.
        /// </summary>
        public StreamCollection Streams
        {
            get
            {
                lock (SyncRoot)
                {
                    if (streams == null)
                    {
                        // Created on first access and reused afterwards. Because the ItemInfo
                        // setter clears it, streams obtained before a refresh belong to the old
                        // record.
                        streams = new StreamCollection(this);
                    }
                    return streams;
                }
            }
        }

        /// <summary>
        /// Gets the item volume info.
        /// </summary>
        public VolumeInfo Volume
        {
            get
            {
                lock (SyncRoot)
                {
                    // Stays null unless the item is of type Volume and its property map holds the
                    // volume metadata entry, so callers must handle null.
                    VolumeInfo volume = null;
                    if (itemInfo.type == Base.Storage.DataItemType.Volume)
                    {
                        // The metadata is keyed by the simple type name of
                        // JalderiaVolumesAppVolumeItemMetadata, not its full name.
                        if (itemInfo.properties.ContainsKey(typeof(JalderiaVolumesAppVolumeItemMetadata).Name))
                        {
                            // Label and Uuid fall back to an empty string when their keys are
                            // absent from the metadata's own property map. Size and FreeSpace are
                            // cluster counts times cluster size: for example, a clusterSize of
                            // 4096 and 1000 free clusters give a FreeSpace of 4,096,000.
                            volume =
                                new VolumeInfo
                                {
                                    Label =
                                        ((JalderiaVolumesAppVolumeItemMetadata)
                                         itemInfo.properties[typeof(JalderiaVolumesAppVolumeItemMetadata).Name]).
                                            properties.
                                            ContainsKey(
                                                JalderiaVolumesAppVolumeItemMetadataProps.label)
                                            ?
                                            ((JalderiaVolumesAppVolumeItemMetadata)
                                             itemInfo.properties[
                                                 typeof(JalderiaVolumesAppVolumeItemMetadata).Name]).
                                                properties[
                                                    JalderiaVolumesAppVolumeItemMetadataProps.
                                                        label].
                                                ToString()
                                            : string.Empty,
                                    FreeSpace =
                                        ((JalderiaVolumesAppVolumeItemMetadata)
                                         itemInfo.properties[typeof(JalderiaVolumesAppVolumeItemMetadata).Name]).
                                            clusterSize*
                                        ((JalderiaVolumesAppVolumeItemMetadata)
                                         itemInfo.properties[typeof(JalderiaVolumesAppVolumeItemMetadata).Name]).
                                            freeClusters,
                                    Size =
                                        ((JalderiaVolumesAppVolumeItemMetadata)
                                         itemInfo.properties[typeof(JalderiaVolumesAppVolumeItemMetadata).Name]).
                                            clusterSize*
                                        ((JalderiaVolumesAppVolumeItemMetadata)
                                         itemInfo.properties[typeof(JalderiaVolumesAppVolumeItemMetadata).Name]).
                                            totalClusters,
                                    FileSystem =
                                        ((JalderiaVolumesAppVolumeItemMetadata)
                                         itemInfo.properties[typeof(JalderiaVolumesAppVolumeItemMetadata).Name]).
                                            fileSystem.
                                            ToString(),
                                    Uuid =
                                        ((JalderiaVolumesAppVolumeItemMetadata)
                                         itemInfo.properties[typeof(JalderiaVolumesAppVolumeItemMetadata).Name]).
                                            properties.
                                            ContainsKey(
                                                JalderiaVolumesAppVolumeItemMetadataProps.uuid)
                                            ?
                                            ((JalderiaVolumesAppVolumeItemMetadata)
                                             itemInfo.properties[
                                                 typeof(JalderiaVolumesAppVolumeItemMetadata).Name]).
                                                properties[
                                                    JalderiaVolumesAppVolumeItemMetadataProps.uuid].
                                                ToString()
                                            :
                                            string.Empty
                                };

                            // Disk and partition numbers are copied only when the built VolumeInfo
                            // reports Logical as false. For logical volumes they keep their
                            // defaults.
                            if (!volume.Logical)
                            {
                                volume.DiskNumber =
                                    ((JalderiaVolumesAppVolumeItemMetadata)
                                     itemInfo.properties[typeof(JalderiaVolumesAppVolumeItemMetadata).Name]).
                                        diskNumber;
                                volume.PartitionNumber =
                                    ((JalderiaVolumesAppVolumeItemMetadata)
                                     itemInfo.properties[typeof(JalderiaVolumesAppVolumeItemMetadata).Name]).
                                        partitionNumber;
                            }
                        }
                    }
                    return volume;
                }
            }
        }

        #endregion

        #region Internal Properties

        internal JalderiaDataItemInfo ItemInfo
        {
            get
            {
                lock (SyncRoot)
                {
                    return itemInfo;
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    // Swapping the record invalidates both derived caches. Clearing them here is
                    // what makes Parent and Streams reflect the new data.
                    itemInfo = value;
                    parent = null;
                    streams = null;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Refreshes the item state.
        /// </summary>
        /// <exception cref="InvalidOperationException">Cannot read item data, object is not found.</exception>
        public override void Refresh()
        {
            lock (SyncRoot)
            {
                // Only the id is filled in. GetItem receives the record by ref and fills in the
                // rest.
                var info = new JalderiaDataItemInfo
                               {
                                   id = Id
                               };
                // A false result means storage has no item with this id in this catalog. The
                // current record is then left unchanged and an exception is thrown.
                if (!((IJalderiaDataItemManager)Catalog.Storage.JalderiaStorage).GetItem(Catalog.Id, ref info))
                {
                    throw new InvalidOperationException(
                        string.Format(
                            "Cannot read item data, object is not found, catalog name:{0}, item id:{1}", Catalog.Name,
                            Id));
                }
                // Assigning through the property, not the field, also clears the cached parent and
                // streams.
                ItemInfo = info;
            }
        }

        #endregion
    }
}
