/*
 * Serializable data contracts that describe one stored backup set as a tree: a BackupSet lists its
 * archive records and its DataItems, and each DataItem lists its DataStreams. Children point back
 * to their owners by id: DataItem.BackupSetId names the set and DataStream.ItemId names the item.
 * Items and streams are kept in flat arrays and nest only through their ParentItemId and
 * ParentStreamId links. Each level has a Properties dictionary of loosely typed extra values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Jalderia.Base;
using Jalderia.Base.Storage;
using Jalderia.Common;

namespace Jalderia.ServiceModel.Storage
{
    /// <summary>
    /// Set-level record. With [DataContract], only the fields marked [DataMember] are serialized,
    /// and here every field is marked.
    /// </summary>
    [DataContract]
	public class BackupSet
    {
        [DataMember]
        public Guid BackupSetId;

        [DataMember]
        public Guid MasterBackupSetId;

        [DataMember]
        public Guid PolicyId;

        [DataMember]
        public string PolicyName;

        [DataMember]
	    public JalderiaComponentFlag ComponentId;

        [DataMember]
	    public DateTime TaskTiming;

        [DataMember]
        public BackupType BackupType;

        [DataMember]
        public bool Completed;

        [DataMember]
        public DateTime CreationTime;

        [DataMember]
        public DateTime CompletionTime;

        [DataMember]
        public bool Deleted;

        [DataMember]
        public JalderiaCheckIntegrityState CheckIntegrityState;

        [DataMember]
        public CheckCode CheckResult;

        [DataMember]
        public CheckIntegrityMode CheckIntegrityMode;

        /// <summary>
        /// Time of the integrity check recorded together with CheckIntegrityState and CheckResult.
        /// </summary>
        [DataMember]
        public DateTime CheckIntegrityTime;

		/// <summary>
		/// Last time when Check was different from StateNotInitialized
		/// </summary>
        [DataMember]
        public DateTime CheckIntegrityLastRunDateTime;

        [DataMember]
        public long Size;

        [DataMember]
        public string MetadataPathname;

        /// <summary>
        /// One entry per archive catalog that holds this set, each with the time it was archived.
        /// </summary>
        [DataMember]
        public BackupSetArchive[] Archives;

        [DataMember]
        public SessionVirtualization Virtualization;

        [DataMember]
        public int StorageVersion;

        [DataMember]
        public int ComponentVersion;

        [DataMember]
        public string JalderiaVersion;

        /// <summary>
        /// Flat list of the set's items. Tree structure comes only from each item's ParentItemId.
        /// </summary>
        [DataMember]
        public DataItem[] DataItems;

        [DataMember]
        public Dictionary<string, object> Properties;
	}

    [DataContract]
    public class BackupSetArchive
    {
        [DataMember]
        public Guid ArchiveCatalogId;

        [DataMember]
        public DateTime ArchivingTime;
    }

    /// <summary>
    /// One backed-up item. ParentItemId links it to another item of the same set, and BackupSetId
    /// links it back to its set.
    /// </summary>
    [DataContract]
	public class DataItem
    {
        [DataMember]
        public Guid ItemId;

        [DataMember]
        public Guid ParentItemId;

        [DataMember]
        public Guid BackupSetId;

        [DataMember]
        public DataItemType Type;

        [DataMember]
        public string Name;

        /// <summary>
        /// Path is an array of segments and is kept apart from Name.
        /// </summary>
        [DataMember]
        public string[] Path;

        [DataMember]
        public DateTime CreationTime;

        [DataMember]
        public DateTime CompletionTime;

        [DataMember]
        public bool Completed;

        /// <summary>
        /// Tombstone is a separate flag from Completed, so an item can carry either one without the
        /// other.
        /// </summary>
        [DataMember]
        public bool Tombstone;

        [DataMember]
        public BackupType BackupType;

        [DataMember]
        public long Size;

        [DataMember]
        public string MetadataPathname;

        [DataMember]
        public CheckCode CheckResult;

        /// <summary>
        /// Streams of this item. Each stream's ItemId should match this ItemId.
        /// </summary>
        [DataMember]
        public DataStream[] Streams;

        [DataMember]
        public Dictionary<string, object> Properties;
    }

    /// <summary>
    /// Per-stream record. Unlike the two classes above, it has no [DataContract] or [DataMember]
    /// attributes.
    /// </summary>
    public class DataStream
    {
        public Guid StreamId;
        public Guid ParentStreamId;
        public Guid ItemId;
        public string Name;
        public DataStreamType Type;
        public DateTime CreationTime;
        public DateTime CompletionTime;
        public bool Completed;
        public DateTime ContainerCreationTime;
        /// <summary>
        /// HasContainer says whether ContainerType and ContainerCreationTime describe a real
        /// container.
        /// </summary>
        public bool HasContainer;
        public DataContainerType ContainerType;
        public long Size;

        /// <summary>
        ///  Pathname to XML file with data container metadata:
        ///  Directory source - XML with directory stat(2) metadata (ACL, owner uid/gid, file mode) and data item tree
        ///  File source - XML with file stat(2) metadata + represents a chain of versions + required for syscall(2) restore
        ///  Drive source - XML with MBR + GPT metadata
        /// </summary>
        public string MetadataPathname;
        public Jalderia.Base.Storage.Hash.Hash Hash;
        public Dictionary<string, object> Properties;
    }
}
