namespace Jalderia.Base.Esx.Constants
{
    /// <summary>
    /// Field ids of a vSphere inventory meta item (JalderiaMetaItemInfo fields): the ids that
    /// Jalderia.Common.JalderiaMetaItemSearchFieldId gives from 1000 up (MorefId, Parent, MorefType,
    /// ChildItems, HostSystem, ChildTypes, HostFolder, VmFolder, DatastoreFolder, ParentVApp). The
    /// full path has no id there and takes the next free one.
    /// </summary>
    public static class ESXQueryItemFieldType
    {
        public const long ESX_ITEM_FIELD_ID = 1000;
        public const long ESX_ITEM_FIELD_EXPLODED_LIST = 1003;
        public const long ESX_ITEM_FIELD_PARENT_ID = 1004;
        public const long ESX_ITEM_FIELD_TYPE = 1005;
        public const long ESX_ITEM_FIELD_HOST = 1008;
        public const long ESX_ITEM_FIELD_CHILD_TYPES = 1010;
        public const long ESX_ITEM_FIELD_HOST_FOLDER = 1011;
        public const long ESX_ITEM_FIELD_VM_FOLDER = 1012;
        public const long ESX_ITEM_FIELD_DATASTORE_FOLDER = 1013;
        public const long ESX_ITEM_FIELD_PARENT_APP_ID = 1014;
        public const long ESX_ITEM_FIELD_FULL_PATH = 1016;
    }
}
