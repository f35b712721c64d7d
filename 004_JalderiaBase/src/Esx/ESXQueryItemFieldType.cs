namespace Jalderia.Base.Esx.Constants
{
    /// <summary>
    /// Field ids of a vSphere inventory meta item (JalderiaMetaItemInfo fields). They lie from 1001
    /// up, where the SDK's VSphereMetaItem reads host (1008), host folder (1011), VM folder (1012),
    /// datastore folder (1013) and parent vApp (1014); the others take the ids left free there.
    /// </summary>
    public static class ESXQueryItemFieldType
    {
        public const long ESX_ITEM_FIELD_ID = 1003;
        public const long ESX_ITEM_FIELD_TYPE = 1004;
        public const long ESX_ITEM_FIELD_PARENT_ID = 1005;
        public const long ESX_ITEM_FIELD_HOST = 1008;
        public const long ESX_ITEM_FIELD_EXPLODED_LIST = 1010;
        public const long ESX_ITEM_FIELD_HOST_FOLDER = 1011;
        public const long ESX_ITEM_FIELD_VM_FOLDER = 1012;
        public const long ESX_ITEM_FIELD_DATASTORE_FOLDER = 1013;
        public const long ESX_ITEM_FIELD_PARENT_APP_ID = 1014;
        public const long ESX_ITEM_FIELD_CHILD_TYPES = 1016;
        public const long ESX_ITEM_FIELD_FULL_PATH = 1017;
    }
}
