using Jalderia.Base.Storage;
using StorageMediumType = Jalderia.Common.JalderiaStorageMediumType;

namespace Jalderia.Sdk.Storages
{
    /// <summary>
    /// The class represents lineage storage info.
    /// </summary>
    public class LineageStorage
    {
        #region Public Properties

        /// <summary>
        /// Gets the id.
        /// </summary>
        public System.Guid Id { get; internal set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Gets the medium type.
        /// </summary>
        public StorageMediumType MediumType { get; internal set; }

        /// <summary>
        /// Gets the address.
        /// </summary>
        public string Address { get; internal set; }

        #endregion
    }
}
