using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Describes which catalogs of a storage are moved to an archive storage.
    /// </summary>
    [Serializable]
    public struct JalderiaArchiveStorageRule
    {
        public Guid storageId;
        /// <summary>
        /// Must be an empty array, never null, to select every catalog.
        /// </summary>
        public Guid[] catalogIds; // empty to count all catalogs, not null!
        public Guid archiveStorageId;
        public Guid OffsiteJalderiaEndpointId;
    }
}
