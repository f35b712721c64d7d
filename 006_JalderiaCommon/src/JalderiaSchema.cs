/*
 * Serializable building blocks for searches: which manager a search field belongs to, what a field
 * can do, and how results are ordered. JalderiaSearchFieldRole is a Flags enum, so roles combine;
 * for example, Sortable | Groupable = 0x0A. JalderiaSearchOrder names its field by a raw Int64 id,
 * while the generic variant carries a typed field value. Manager types start at 1, so a zero value
 * has no name.
 */
using System;
using System.Linq;

namespace Jalderia.Common
{
    [Serializable]
    public enum JalderiaSearchFieldManagerType: int
    {
        Computers = 1,
        Policies = 2,
        Applications = 3,
        Volumes = 4,
        Folders = 5,
        Files = 6,
        Partitions = 7,
        Exchange2K7StorageGroups = 8,
        Exchange2K10Databases = 9,
    };

    [Serializable]
    [Flags]
    public enum JalderiaSearchFieldRole: int
    {
        Unknown = 0,
        Custom      = 0x01,
        Sortable    = 0x02,
        Enumerable  = 0x04,
        Groupable   = 0x08,
        Computable  = 0x10
    }

    [Serializable]
    public struct JalderiaSearchOrder
    {
        public Int64 fieldId;
        public bool descendant;
    }
	
	[Serializable]
    public struct JalderiaSearchOrder<TField>
    {
        public TField field;
        public bool descendant;
    }


    /// <summary>
    /// Type (group) of criterions
    /// </summary>
    [Serializable]
    public struct JalderiaSearchType
    {
        /// <summary>
        /// Unique criterion type id
        /// </summary>
        public Int64 typeId;

        /// <summary>
        /// Criterion type name
        /// </summary>
        public String name;

        public Boolean customizable;
    }
}
