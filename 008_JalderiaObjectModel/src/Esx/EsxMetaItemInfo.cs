/*
 * Builds a linked tree of virtual infrastructure inventory items on top of the generic meta item
 * type. Each subclass fixes a managed object type, and the base constructor stores the moref id
 * and type as fields, with an exploded-list field set to null. Once all items are in a dictionary,
 * InitMetaItemReferences must run once per item. The base resolves the parent and subitems from
 * ids held in fields, and some subclasses then replace the parent according to the enumeration
 * options. Expanded and InventoryPath read those links, so they reflect the tree only after that
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalderia.Base;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Esx
{
    /// <summary>
    /// A freshly constructed item has no parent and an empty Subitems list; only
    /// InitMetaItemReferences fills these links.
    /// </summary>
    [Serializable]
    public class EsxMetaItemInfo : JalderiaMetaItemInfo
    {
        #region Construct/Destruct
        /// <summary>
        /// The fourth base argument is the container flag, true for every type except
        /// VirtualMachine. The name comes from MakeName, so a VirtualMachine item with id vm-7 is
        /// named VirtualMachine[vm-7].
        /// </summary>
        public EsxMetaItemInfo(Jalderia.Base.ManagedObjectType moType, string morefId, string text)
            : base(moType == Jalderia.Base.ManagedObjectType.VirtualMachine ? JalderiaMetaItemSearchTypeId.ESX_VM : JalderiaMetaItemSearchTypeId.ESX_FOLDER,
                   MakeName(moType.ToString(), morefId),
                   text,
                   moType != Jalderia.Base.ManagedObjectType.VirtualMachine,
                   false)
        {
            // Type and MorefId read these two fields back.
            SetFieldValue(Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_ID, typeof(string), morefId);
            SetFieldValue(Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_TYPE, typeof(Jalderia.Base.ManagedObjectType), moType);
            // While the exploded list stays null, Expanded is false and InitMetaItemReferences
            // adds no subitems.
            SetFieldValue(Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_EXPLODED_LIST, typeof(String[]), null, true);
        }
        #endregion
        #region Instance properties
        /// <summary>
        /// Exposed as a mutable IList. InitMetaItemReferences appends to it, and Expanded compares
        /// its count with the exploded list.
        /// </summary>
        private List<EsxMetaItemInfo> subitems = new List<EsxMetaItemInfo>();
        public IList<EsxMetaItemInfo> Subitems { get { return subitems; } }

        /// <summary>
        /// Protected so that subclass initializers can replace the parent the base resolved.
        /// </summary>
        protected EsxMetaItemInfo parentItem;
        public EsxMetaItemInfo ParentItem { get { return parentItem; } }

        /// <summary>
        /// Consulted by InventoryPath. Datacenter, virtual machine, compute resource and datastore
        /// items return true, and the cluster sets it back to false.
        /// </summary>
        public virtual bool NonEnumerable { get { return false; } }

        /// <summary>
        /// True only for a container whose exploded list is non-null and holds exactly as many ids
        /// as there are subitems. For example, with three listed ids of which two were found in the
        /// dictionary, Subitems has 2 entries and the item is not expanded.
        /// </summary>
        public bool Expanded
        {
            get
            {
                if (Container && Fields.ContainsKey(Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_EXPLODED_LIST))
                {
                    // Get the exploded list
                    String[] explList = GetFieldValue<String[]>(Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_EXPLODED_LIST);
                    if (explList != null && explList.Length == this.Subitems.Count)
                        return true;
                }
                return false;
            }
        }

        public Jalderia.Base.ManagedObjectType Type
        {
            get { return GetFieldValue<Jalderia.Base.ManagedObjectType>(Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_TYPE); }
        }

        public string MorefId
        {
            get { return GetFieldValue<string>(Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_ID); }
        }

        /// <summary>
        /// Only the virtual app initializer sets this flag, when stopping at virtual apps is
        /// requested.
        /// </summary>
        protected bool stopSign;
        public bool StopSign { get { return stopSign; } }

        /// <summary>
        /// Builds a slash-separated path from the item's own Text and its ancestors' Texts, leaving
        /// out the root, which is the ancestor without a parent.
        /// </summary>
        public string InventoryPath
        {
            get
            {
                // An unexpanded item is accepted only when top-down enumeration was requested, or
                // when NonEnumerable is true and a parent is set. Any other unexpanded item throws
                // ApplicationException.
                if (!Expanded && !enumOptions.HasFlag(Jalderia.Base.EnumOptions.EnumOptions_EnumFromTop))
                {
                    // Allowing exceptions for items with NonEnumerable == true and which are detached from the hierarchy
                    if (!this.NonEnumerable || this.ParentItem == null)
                        throw new ApplicationException("The item is not expanded");
                }

                // An item with no parent, including the root, yields an empty path.
                if (this.ParentItem == null)
                    return String.Empty;

                List<String> folderComponents = new List<string>();
                folderComponents.Add(Text);
                // Within a loop
                for (EsxMetaItemInfo curr = this.ParentItem; curr != null; curr = curr.ParentItem)
                    // Here include the current item only
                    // if the parent item is not the root item
                    // of the hierarchy
                    if (curr.ParentItem != null)
                        folderComponents.Insert(0, curr.Text);

                // Trace for root R, then Folder1, Folder2 and VM1: the list starts as [VM1],
                // Folder2 and then Folder1 are inserted at the front, and R is skipped because it
                // has no parent. Parent links must not form a cycle, or the loop never ends.
                return String.Join("/", folderComponents); // an example of returned value is Folder1/Folder2/VirtualMachine1
            }
        }

        /// <summary>
        /// Holds the options passed to InitMetaItemReferences; before that call it has the enum's
        /// default value.
        /// </summary>
        private Jalderia.Base.EnumOptions enumOptions;
        #endregion
        #region Instance methods
        /// <summary>
        /// Guards against a second initialization, which would append the same subitems again.
        /// </summary>
        private bool referencesInitialized = false;
        /// <summary>
        /// Must run after every item is in metaItems, because links are resolved by id lookup. A
        /// second call throws ApplicationException.
        /// </summary>
        public virtual void InitMetaItemReferences(IDictionary<String, EsxMetaItemInfo> metaItems, Jalderia.Base.EnumOptions options)
        {
            if (referencesInitialized)
                throw new ApplicationException("The item is already initialized");

            this.enumOptions = options;

            // A parent id that is absent from metaItems leaves the parent null instead of
            // throwing; subclasses may overwrite it afterwards.
            if (this.Fields.ContainsKey(Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_PARENT_ID))
            {
                String parentMorefId = (String)this.Fields[Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_PARENT_ID];
                if (metaItems.ContainsKey(parentMorefId))
                    this.parentItem = metaItems[parentMorefId];
            }

            // Every container gets the exploded list field in the constructor, so the cast looks
            // it up without checking the key; a null list here adds no subitems.
            if (Container)
            {
                var explodedList = ((String[])this.Fields[Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_EXPLODED_LIST]);
                if (explodedList != null)
                foreach (var item in explodedList)
                    if (metaItems.ContainsKey(item))
                        this.Subitems.Add(metaItems[item]);

            }

            referencesInitialized = true;
        }

        /// <summary>
        /// Formats a type name and an id as Type[id]; for example, Folder and group-1 give
        /// Folder[group-1].
        /// </summary>
        public static String MakeName(String moType, String morefId)
        {
            return String.Format("{0}[{1}]", moType, morefId);
        }
        #endregion

    }

    /// <summary>
    /// Folder item, and also the base for storage pods. It adds ChildType, which is read from a
    /// child-types field.
    /// </summary>
    [Serializable]
    public class FolderMetaItemInfo : EsxMetaItemInfo
    {
        #region Construct/Destruct
        public FolderMetaItemInfo(String morefId, string text)
            : base(Jalderia.Base.ManagedObjectType.Folder, morefId, text)
        {
        }

        /// <summary>
        /// Lets subclasses such as the storage pod reuse folder behaviour under their own managed
        /// object type.
        /// </summary>
        protected FolderMetaItemInfo(ManagedObjectType moType, string morefId, string text)
            : base(moType, morefId, text)
        {
        }
        #endregion

        #region Instance properties
        /// <summary>
        /// Returns the first match in a fixed priority order (Datacenter, ComputeResource,
        /// VirtualMachine, Datastore), compared case-sensitively. A list of VirtualMachine and
        /// Datacenter therefore yields Datacenter; a missing field or no match yields Unknown.
        /// </summary>
        public ManagedObjectType ChildType
        {
            get
            {
                if(!Fields.ContainsKey(Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_CHILD_TYPES))
                    return ManagedObjectType.Unknown;

                var childTypeArray = (String[])this.Fields[Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_CHILD_TYPES];
                
                if(childTypeArray.Where(childType => childType == "Datacenter").Cast<string>().Any())
                    return ManagedObjectType.Datacenter;

                if(childTypeArray.Where(childType => childType == "ComputeResource").Cast<string>().Any())
                    return ManagedObjectType.ComputeResource;

                if(childTypeArray.Where(childType => childType == "VirtualMachine").Cast<string>().Any())
                    return ManagedObjectType.VirtualMachine;

                if(childTypeArray.Where(childType => childType == "Datastore").Cast<string>().Any())
                    return ManagedObjectType.Datastore;

                return ManagedObjectType.Unknown;
            }
        }
        #endregion
        #region Instance methods
        /// <summary>
        /// Adds nothing to the base initialization.
        /// </summary>
        public override void InitMetaItemReferences(IDictionary<string, EsxMetaItemInfo> metaItems, Jalderia.Base.EnumOptions options)
        {
            base.InitMetaItemReferences(metaItems, options);
        }
        #endregion
    }

    /// <summary>
    /// Storage pod item that behaves as a folder, including ChildType, but reports the StoragePod
    /// type.
    /// </summary>
    [Serializable]
    public class StoragePodMetaItemInfo : FolderMetaItemInfo
    {
        public StoragePodMetaItemInfo(String morefId, string text)
            : base(Jalderia.Base.ManagedObjectType.StoragePod, morefId, text)
        {
        }
    }

    /// <summary>
    /// Datacenter item that, after the base initialization, also resolves links to its host, VM and
    /// datastore folders from fields.
    /// </summary>
    [Serializable]
    public class DatacenterMetaItemInfo : EsxMetaItemInfo
    {
        #region Construct/Destruct

        public DatacenterMetaItemInfo(String morefId, string text)
            : base(Jalderia.Base.ManagedObjectType.Datacenter, morefId, text)
        {
        }
        #endregion
        #region Instance properties
        /// <summary>
        /// True, so InventoryPath accepts an unexpanded datacenter as long as it has a parent.
        /// </summary>
        public override bool NonEnumerable { get { return true; } }

        private EsxMetaItemInfo hostFolderItemInfo;
        public EsxMetaItemInfo HostFolder { get { return hostFolderItemInfo; } }

        private EsxMetaItemInfo vmFolderItemInfo;
        public EsxMetaItemInfo VmFolder { get { return vmFolderItemInfo; } }

        private EsxMetaItemInfo datastoreFolderItemInfo;
        public EsxMetaItemInfo DatastoreFolder { get { return datastoreFolderItemInfo; } }
        #endregion
        #region Instance methods
        /// <summary>
        /// Each folder id is read from its own field and looked up separately; an id not in
        /// metaItems leaves that folder property null.
        /// </summary>
        public override void InitMetaItemReferences(IDictionary<string, EsxMetaItemInfo> metaItems, Jalderia.Base.EnumOptions options)
        {
            base.InitMetaItemReferences(metaItems, options);
            String hostFolderId = GetFieldValue<String>(Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_HOST_FOLDER);
            if (metaItems.ContainsKey(hostFolderId))
                this.hostFolderItemInfo = metaItems[hostFolderId];

            String vmFolderId = GetFieldValue<String>(Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_VM_FOLDER);
            if (metaItems.ContainsKey(vmFolderId))
                this.vmFolderItemInfo = metaItems[vmFolderId];

            String datastoreFolderId = GetFieldValue<String>(Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_DATASTORE_FOLDER);
            if(metaItems.ContainsKey(datastoreFolderId))
                this.datastoreFolderItemInfo = metaItems[datastoreFolderId];

        }
        #endregion
    }

    [Serializable]
    public class ResourcePoolMetaItemInfo : EsxMetaItemInfo
    {
        #region Construct/Destruct
        public ResourcePoolMetaItemInfo(String morefId, string text)
            : base(Jalderia.Base.ManagedObjectType.ResourcePool, morefId, text)
        {
        }

        protected ResourcePoolMetaItemInfo(ManagedObjectType moType, string morefId, string text)
            : base(moType, morefId, text)
        {
        }
        #endregion
    }

    /// <summary>
    /// Virtual app item whose parent depends on the enumeration options rather than only on the
    /// generic parent field.
    /// </summary>
    [Serializable]
    public class VirtualAppMetaItemInfo : ResourcePoolMetaItemInfo
    {
        /// <summary>
        /// Raw field key, not one of the named field types, that holds the parent id used when
        /// stopping at virtual apps.
        /// </summary>
        private const long InternalParentFieldId = 1009;

        #region Construct/Destruct
        public VirtualAppMetaItemInfo(String morefId, string text)
            : base(Jalderia.Base.ManagedObjectType.VirtualApp, morefId, text)
        {
        }
        #endregion
        #region Instance methods
        /// <summary>
        /// The base runs first and may set a parent from the generic parent field, which the
        /// branches below replace. With neither flag set, the base parent stays.
        /// </summary>
        public override void InitMetaItemReferences(IDictionary<string, EsxMetaItemInfo> metaItems, Jalderia.Base.EnumOptions options)
        {
            base.InitMetaItemReferences(metaItems, options);

            // Checked before the bottom-up flag, so when both flags are set this branch wins.
            if (options.HasFlag(Jalderia.Base.EnumOptions.EnumOptions_EnumStopAtVirtualApp))
            {
                // Get parent of virtual app from the internal parent id reference
                if (this.Fields.ContainsKey(InternalParentFieldId))
                {
                    String parentMorefId = (String)this.Fields[InternalParentFieldId];
                    // Unlike the base lookup, there is no ContainsKey check here, so the
                    // referenced id must be a key in metaItems.
                    this.parentItem = metaItems[parentMorefId];
                }
                // Set even when the internal parent field is missing.
                this.stopSign = true;
            }
            else if (options.HasFlag(Jalderia.Base.EnumOptions.EnumOptions_EnumFromBottom))
            {
                // Get parent of virtual app from the parent app id reference
                if (this.Fields.ContainsKey(Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_PARENT_APP_ID))
                {
                    String parentMorefId = (String)this.Fields[Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_PARENT_APP_ID];
                    // Same requirement: the parent app id must be a key in metaItems.
                    this.parentItem = metaItems[parentMorefId];
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Virtual machine leaf item. Depending on the options, its parent may be rewritten to a
    /// resource pool, a host or the first full-path entry.
    /// </summary>
    [Serializable]
    public class VirtualMachineMetaItemInfo : EsxMetaItemInfo
    {
        /// <summary>
        /// Raw field key that holds the resource pool id.
        /// </summary>
        private const long ResourcePoolFieldId = 1006;

        #region Construct/Destruct
        public VirtualMachineMetaItemInfo(String morefId, string text)
            : base(Jalderia.Base.ManagedObjectType.VirtualMachine, morefId, text)
        {
        }
        #endregion
        #region Instance properties
        /// <summary>
        /// True, so an unexpanded VM, which as a non-container is never expanded, still gets an
        /// inventory path when it has a parent.
        /// </summary>
        public override bool NonEnumerable { get { return true; } }
        #endregion
        #region Instance methods
        public override void InitMetaItemReferences(IDictionary<string, EsxMetaItemInfo> metaItems, EnumOptions options)
        {
            base.InitMetaItemReferences(metaItems, options);

            // Matches the options value exactly rather than by flag, so a combination of flags
            // hits neither case and keeps the parent from the base.
            switch (options)
            {
                case EnumOptions.EnumOptions_EnumFromBottom: // no resource pool
                    string resourcePoolId = this.Fields.ContainsKey(ResourcePoolFieldId) ?
                                                (String)this.Fields[ResourcePoolFieldId] : null;
                    // The host field is read without a key check, so it must exist even when a
                    // resource pool id is present.
                    string hostPackageId = (String)this.Fields[Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_HOST];
                    // Prefers the resource pool when its id is set and found, and otherwise falls
                    // back to the host id, which must then be a key in metaItems.
                    this.parentItem = metaItems[resourcePoolId != null && metaItems.ContainsKey(resourcePoolId) ? resourcePoolId : hostPackageId];
                    break;
                case EnumOptions.EnumOptions_EnumFromCertainItem:
                    var fullPath = (String[])this.Fields[Jalderia.Base.Esx.Constants.ESXQueryItemFieldType.ESX_ITEM_FIELD_FULL_PATH];
                    // An empty full-path array makes First throw InvalidOperationException.
                    this.parentItem = metaItems[fullPath.First()];
                    break;
            }
        }
        #endregion
    }

    /// <summary>
    /// Compute resource item with NonEnumerable true; the cluster type reuses its protected
    /// constructor.
    /// </summary>
    [Serializable]
    public class ComputeResourceMetaItemInfo : EsxMetaItemInfo
    {
        #region Construct/Destruct
        public ComputeResourceMetaItemInfo(String morefId, string text)
            : base(Jalderia.Base.ManagedObjectType.ComputeResource, morefId, text)
        {
        }

        protected ComputeResourceMetaItemInfo(ManagedObjectType moType, string morefId, string text)
            : base(moType, morefId, text)
        {
        }
        #endregion
        #region Instance properties
        public override bool NonEnumerable { get { return true; } }
        #endregion
    }

    [Serializable]
    public class ClusterMetaItemInfo : ComputeResourceMetaItemInfo
    {
        #region Construct/Destruct
        public ClusterMetaItemInfo(String morefId, string text)
            : base(Jalderia.Base.ManagedObjectType.ClusterComputeResource, morefId, text)
        {
        }
        #endregion
        #region Instance properties
        /// <summary>
        /// Set back to false, so an unexpanded cluster gets an inventory path only under top-down
        /// enumeration.
        /// </summary>
        public override bool NonEnumerable { get { return false; } }
        #endregion
    }

    /// <summary>
    /// Datastore item marked NonEnumerable, keeping the base initialization.
    /// </summary>
    [Serializable]
    public class DatastoreMetaItemInfo : EsxMetaItemInfo
    {
        #region Construct/Destruct
        public DatastoreMetaItemInfo(String morefId, string text)
            : base(Jalderia.Base.ManagedObjectType.Datastore, morefId, text)
        {
        }
        #endregion
        #region Instance methods
        public override void InitMetaItemReferences(IDictionary<string, EsxMetaItemInfo> metaItems, Jalderia.Base.EnumOptions options)
        {
            base.InitMetaItemReferences(metaItems, options);
        }
        #endregion
        #region Instance properties
        public override bool NonEnumerable { get { return true; } }
        #endregion
    }

    /// <summary>
    /// Host item that keeps the default NonEnumerable of false and the base initialization.
    /// </summary>
    [Serializable]
    public class HostMetaItemInfo : EsxMetaItemInfo
    {
        #region Construct/Destruct
        public HostMetaItemInfo(String morefId, string text)
            : base(Jalderia.Base.ManagedObjectType.Host, morefId, text)
        {

        }
        #endregion
    }
}
