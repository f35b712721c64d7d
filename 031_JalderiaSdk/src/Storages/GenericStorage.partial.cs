using System.Collections.Generic;
using System.Linq;

using Jalderia.Common;
using Jalderia.Base.VirtualDisk;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Messaging;

namespace Jalderia.Sdk.Storages
{
    /// <summary>
    /// Represents a generic storage available over a network.
    /// </summary>
    /// <remarks>
    /// <para>
    /// In addition to its own members, this class provides access to the
    /// <see cref="DiskStorage.SibStorage">Sib storage</see> and <see cref="DiskStorage.Encryption">encryption</see>
    /// properties via the inheritance tree.
    /// </para>
    /// <para>
    /// The following properties support change notifications that can be observed:
    /// <list type="bullet">
    /// <item>
    ///     <description>
    ///     <see cref="Jalderia.Sdk.Messaging.RaisedProperty">Distinct</see>:
    ///     Inherited from <see cref="Jalderia.Sdk.Storages.DiskStorage">DiskStorage</see>
    ///     </description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    public sealed class GenericStorage : NetworkStorage
    {
        /// <summary>
        /// Registers this type's [RaisedProperty] members with the notification infrastructure once
        /// per type.
        /// </summary>
        static GenericStorage() { InfrastructureObservableObject.AddRaisedProperties(typeof(GenericStorage)); }

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericStorage"/> class that specifies
        /// storage on a specific backup server that the storage medium is visible to.
        /// </summary>
        /// <param name="backupServer">
        /// The backup server to discover the storage on that the storage medium is visible to
        /// </param>
        /// <param name="address">The address of the storage</param>
        public GenericStorage(Computer backupServer, string address) : this(backupServer, address, false)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericStorage"/> class that specifies
        /// storage on a specific backup server that the storage medium is visible to.
        /// </summary>
        /// <param name="backupServer">
        /// The backup server to discover the storage on that the storage medium is visible to
        /// </param>
        /// <param name="address">The address of the storage</param>
        /// <param name="diskParams">The parameters for the virtual disk associated with the storage</param>
        public GenericStorage(Computer backupServer, string address, VirtualDiskParams diskParams)
            : this(backupServer, address, false, diskParams)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericStorage"/> class.
        /// </summary>
        /// <param name="backupServer">The backup server that the storage is associated with</param>
        /// <param name="address">The address of the storage</param>
        /// <param name="isTemporary">
        /// Specifies whether or not the storage is temporary. If <b>true</b> the storage is considered temporary,
        /// and the storage will not be saved in any application infrastructure.
        /// </param>
        /// <param name="diskParams">The parameters for the virtual disk associated with the storage</param>
        /// <param name="storageInfo">
        /// The underlying <see cref="JalderiaStorageInfo">object</see> that represents the storage
        /// within the application infrastructure
        /// </param>
        /// <param name="creationParams">The creation parameters for the virtual disk associated with the storage</param>
        /// <summary>
        /// Wraps a storage that the infrastructure already holds.
        /// </summary>
        internal GenericStorage(Computer backupServer, JalderiaStorageInfo storageInfo, bool isTemporary)
            : this(backupServer, storageInfo.address, isTemporary, null, storageInfo)
        { }

        private GenericStorage(
            Computer backupServer,
            string address,
            bool isTemporary = false,
            VirtualDiskParams diskParams = null,
            JalderiaStorageInfo storageInfo = default(JalderiaStorageInfo),
            VirtualDiskCreationParams creationParams = null)
            : base(backupServer, address, JalderiaStorageMediumType.Generic, isTemporary, diskParams, storageInfo, creationParams)
        {}

        #endregion

        #region Methods

        /// <summary>
        /// Locates storages that can be added to the specified backup server's infrastructure that
        /// the storage medium is visible to
        /// </summary>
        /// <param name="backupServer">
        /// The backup server to discover the storage on that the storage medium is visible to
        /// </param>
        /// <param name="path">
        /// The path to discover the storage on that the storage medium is visible to.
        /// </param>
        /// <param name="recursive">
        /// If <b>true</b>, folders under the specified path will be recursively checked for storages
        /// </param>
        /// <returns>An <see cref="IEnumerable{T}"/> containing all located storages</returns>
        public static IEnumerable<GenericStorage> LocateStorage(Computer backupServer, string path, bool recursive)
        {
            // Get raw storage info
            var storageInfos = LocateStorage(backupServer, path, recursive, JalderiaStorageMediumType.Generic);

            // Convert raw storage info to actual storages
            return storageInfos.Select(sInfo =>
                {
                    // Results are produced lazily, so discovery runs again on each enumeration of
                    // the returned sequence.
                    var info = sInfo;
                    // Located generic storages are temporary and are not saved to the
                    // infrastructure until added explicitly.
                    return new GenericStorage(backupServer, sInfo.address, true, null, info, null);
                });
        }

        #endregion
    }
}
