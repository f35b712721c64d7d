using System.Collections.Generic;
using System.Linq;

using Jalderia.Common;
using Jalderia.Base.VirtualDisk;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Messaging;

namespace Jalderia.Sdk.Storages
{
    /// <summary>
    /// Provides methods for managing network storage
    /// </summary>
    /// <remarks>The following properties support change notifications that can be observed:
    /// <list type="bullet">
    /// <item>
    ///     <description>
    ///     <see cref="Jalderia.Sdk.Messaging.RaisedProperty">Distinct</see>:
    ///     Inherited from <see cref="Jalderia.Sdk.Storages.DiskStorage">DiskStorage</see>
    ///     </description>
    /// </item>
    /// </list>
    /// </remarks>
    public class NetworkStorage : DiskStorage
    {
        /// <summary>
        /// Registers this type's [RaisedProperty] members with the notification infrastructure once
        /// per type.
        /// </summary>
        static NetworkStorage(){InfrastructureObservableObject.AddRaisedProperties(typeof(NetworkStorage));}

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkStorage"/> class that specifies
        /// storage on a specific backup server.
        /// </summary>
        /// <param name="backupServer">The backup server that the storage is associated with</param>
        /// <param name="address">The address of the storage</param>
        public NetworkStorage(Computer backupServer, string address)
            : this(backupServer, address, JalderiaStorageMediumType.networkDrive)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkStorage"/> class that specifies
        /// storage on a specific backup server.
        /// </summary>
        /// <param name="backupServer">The backup server that the storage is associated with</param>
        /// <param name="address">The address of the storage</param>
        /// <param name="diskParams">The parameters for the virtual disk associated with the storage</param>
        public NetworkStorage(Computer backupServer, string address, VirtualDiskParams diskParams)
            : this(backupServer, address, JalderiaStorageMediumType.networkDrive, false, diskParams)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkStorage"/> class.
        /// </summary>
        /// <param name="backupServer">The backup server that the storage is associated with</param>
        /// <param name="address">The address of the storage</param>
        /// <param name="mediumType">The type of medium for the storage</param>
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
        internal NetworkStorage(Computer backupServer, JalderiaStorageInfo storageInfo)
            : this(backupServer, storageInfo.address, JalderiaStorageMediumType.networkDrive, false, null, storageInfo)
        { }

        internal NetworkStorage(
            Computer backupServer,
            string address,
            JalderiaStorageMediumType mediumType = JalderiaStorageMediumType.networkDrive,
            bool isTemporary = false,
            VirtualDiskParams diskParams = null,
            JalderiaStorageInfo storageInfo = default(JalderiaStorageInfo),
            VirtualDiskCreationParams creationParams = null)
            : base(backupServer, address, mediumType, isTemporary, diskParams, storageInfo, creationParams)
        {}

        #endregion

        #region Methods

        /// <summary>
        /// Locates storages that can be added to the specified backup server's infrastructure
        /// </summary>
        /// <param name="backupServer">The backup server to locate the storages for</param>
        /// <param name="uncPath">The path to retrieve network storages from</param>
        /// <param name="recursive">
        /// If <b>true</b>, folders under the specified path will be recursively checked for storages
        /// </param>
        /// <returns>An <see cref="IEnumerable{T}"/> containing all located storages</returns>
        public static IEnumerable<NetworkStorage> LocateStorage(Computer backupServer, string uncPath, bool recursive)
        {
            // Get our raw storage infos
            var storageInfos = LocateStorage(backupServer, uncPath, recursive, JalderiaStorageMediumType.networkDrive);

            // Located storages are keyed by their full UNC path; Dictionary.Add throws
            // ArgumentException if two located items produce the same path.
            var uncPaths = new Dictionary<string, JalderiaStorageInfo>();
            // Materialises the sequence once so discovery is not re-run by a second enumeration.
            var storgeInfoList = storageInfos as IList<JalderiaStorageInfo> ?? storageInfos.ToList();
            foreach (var item in storgeInfoList)
            {
                var server = string.Empty;
                if (item.properties != null &&
                    item.properties.ContainsKey(JalderiaStorageProperty.networkConnectionParams.ToString()))
                {
                    // Items without network connection parameters get an empty server, making the
                    // key just "\" followed by the share.
                    server = ((JalderiaNetworkConnectionParam)item.properties[JalderiaStorageProperty.networkConnectionParams.ToString()]).server;
                }
                var share = item.address;
                // For server "\\srv" and share "backup" the key is "\\srv\backup"; an empty or
                // null share leaves the key as the server alone.
                uncPaths.Add(server + (string.IsNullOrEmpty(share) ? string.Empty : "\\" + share), item);
            }

            // Convert them to NetworkStorage objects and return them
            var result = new List<NetworkStorage>();
            foreach (var sPair in uncPaths)
            {
                var info = sPair.Value;
                // The combined UNC path, not the raw share address, becomes the storage address;
                // the result is a list, so discovery runs eagerly unlike the other LocateStorage
                // methods.
                result.Add(new NetworkStorage(
                    backupServer, sPair.Key, JalderiaStorageMediumType.networkDrive, true, null, info, null));
            }
            return result;
        }

        #endregion
    }
}
