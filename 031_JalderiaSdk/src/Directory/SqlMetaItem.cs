/*
 * Wraps a meta item and answers type-specific queries from its TypeId, where 11 marks an instance
 * item and 12 a database item. Fields are read only when the TypeId matches. Otherwise each getter
 * returns a fixed default of false, 0 or a fixed message text, without touching the underlying
 * entries.
 */
namespace Jalderia.Sdk.Directory
{
    using Jalderia.Common;

    /// <summary>
    /// Represents a SQL Server meta item.
    /// </summary>
    public class SqlMetaItem : MetaItem
    {
        internal SqlMetaItem(JalderiaMetaItemInfo jalderiaMetaItemInfo) : base(jalderiaMetaItemInfo) { }

        public bool IsSqlServerInstanceMetaItem
        {
            get
            {
                if (this.jalderiaMetaItemInfo.TypeId == 11)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsSqlServerDbMetaItem
        {
            get
            {
                if (this.jalderiaMetaItemInfo.TypeId == 12)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsClustered
        {
            get
            {
                if (this.jalderiaMetaItemInfo.TypeId == 11)
                {
                    // The raw entry index 36 goes straight to the static extension method, which
                    // is the same call as this.GetFieldValue; ServerStatus uses index 37 the same
                    // way.
                    return MetaItemExtensions.GetFieldValue<bool>(this, 36);
                }
                return false;//this property has sense for SqlServer instance meta items only
            }
        }

        public string ServerStatus
        {
            get
            {
                if (this.jalderiaMetaItemInfo.TypeId == 11)
                {
                    return MetaItemExtensions.GetFieldValue<string>(this, 37);
                }
                // For any TypeId other than 11 the getter returns this fixed text, not null or an
                // empty string, so an emptiness check will not detect it.
                return "this property doesn't belong to this meta item";
            }
        }

        public double DbSize
        {
            get
            {
                // The size is read only for TypeId 12; instance items and all other types report
                // 0.
                if (jalderiaMetaItemInfo.TypeId == 12)
                {
                    return this.GetFieldValue<double>((int)SqlServerDbMetaInfoEntries.EntryDbSize);
                }
                return 0;
            }
        }
    }
}
