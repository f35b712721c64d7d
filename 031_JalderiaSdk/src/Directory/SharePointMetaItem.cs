/*
 * Exposes two text fields of a meta item, read through GetFieldValue with entry indices from
 * SPComponentMetaInfoEntries. Both fields give values only when the item's TypeId is 14, and both
 * return an empty string for any other type.
 */
namespace Jalderia.Sdk.Directory
{
    using Jalderia.Common;
    /// <summary>
    /// Represents a SharePoint meta item.
    /// </summary>
    public class SharePointMetaItem : MetaItem
    {
        internal SharePointMetaItem(JalderiaMetaItemInfo jalderiaMetaItemInfo) : base(jalderiaMetaItemInfo) { }

        /// <summary>
        /// component caption which shall be displayed to operator in GUI
        /// </summary>
        public string ComponentCaption
        {
            get
            {
                // Items with other type ids are not read at all; the getter returns string.Empty
                // instead of reading a field.
                if (jalderiaMetaItemInfo.TypeId == 14)
                {
                    return this.GetFieldValue<string>((int)SPComponentMetaInfoEntries.EntryComponentCaption);
                }
                return string.Empty;
            }
        }

        public string ComponentName
        {
            get
            {
                if (jalderiaMetaItemInfo.TypeId == 14)
                {
                    return this.GetFieldValue<string>((int)SPComponentMetaInfoEntries.EntryComponentName);
                }
                return string.Empty;
            }
        }
    }
}
