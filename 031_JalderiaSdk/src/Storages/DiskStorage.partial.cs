using System;
using System.Collections.Generic;
using System.Linq;

using Jalderia.Common;
using Jalderia.Base.Encryption;
using Jalderia.Base.VirtualDisk;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Security;

namespace Jalderia.Sdk.Storages
{
    /// <summary>
    /// Provides methods for managing disk storage
    /// </summary>
    /// <remarks>The following properties support change notifications that can be observed:
    /// <list type="bullet">
    /// <item>
    ///     <description>
    ///     <see cref="Jalderia.Sdk.Messaging.RaisedProperty">Distinct</see>:
    ///     <see cref="VirtualDiskParams"/>, <see cref="Encryption"/>,
    ///     <see cref="EncryptionCredential"/>, <see cref="SibStorage"/>
    ///     </description>
    /// </item>
    /// </list>
    /// </remarks>
    public class DiskStorage : Storage
    {
        /// <summary>
        /// Registers this type's [RaisedProperty] members with the notification infrastructure once
        /// per type, before any instance can raise a change for them.
        /// </summary>
        static DiskStorage(){InfrastructureObservableObject.AddRaisedProperties(typeof(DiskStorage));}

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="DiskStorage"/> class that specifies
        /// storage on a specific backup server.
        /// </summary>
        /// <param name="backupServer">The backup server that the storage is associated with</param>
        /// <param name="address">The address of the storage</param>
        public DiskStorage(Computer backupServer, string address)
            : this(backupServer, address, JalderiaStorageMediumType.disk)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiskStorage"/> class that specifies
        /// storage on a specific backup server.
        /// </summary>
        /// <param name="backupServer">The backup server that the storage is associated with</param>
        /// <param name="address">The address of the storage</param>
        /// <param name="diskParams">The parameters for the virtual disk associated with the storage</param>
        public DiskStorage(Computer backupServer, string address, VirtualDiskParams diskParams)
            : this(backupServer, address, JalderiaStorageMediumType.disk, false, diskParams)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiskStorage"/> class.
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
        /// <remarks>VhdVirtualDiskParams supported only with VhdxVirtualDiskParams</remarks>
        /// <summary>
        /// Wraps a storage that the infrastructure already holds.
        /// </summary>
        internal DiskStorage(Computer backupServer, JalderiaStorageInfo storageInfo)
            : this(backupServer, storageInfo.address, JalderiaStorageMediumType.disk, false, null, storageInfo)
        { }

        internal DiskStorage(
            Computer backupServer,
            string address,
            JalderiaStorageMediumType mediumType = JalderiaStorageMediumType.disk,
            bool isTemporary = false,
            VirtualDiskParams diskParams = null,
            JalderiaStorageInfo storageInfo = default(JalderiaStorageInfo),
            VirtualDiskCreationParams creationParams = null)
            : base(backupServer, address, mediumType, isTemporary, storageInfo)
        {
            // Creation parameters are accepted only alongside VHDX disk parameters; any other disk
            // parameter type, including null, combined with non-null creation parameters is
            // rejected before anything is stored.
            if (!(diskParams is VhdxVirtualDiskParams) && creationParams != null)
            {
                throw new NotSupportedException("VhdVirtualDiskParams supported only with VhdxVirtualDiskParams");
            }

            // When no disk parameters are passed, a value already held by the underlying storage
            // info is kept, and only when that is also absent does the storage fall back to PVHD
            // parameters, so VirtualDiskParams is never left null by construction.
            VirtualDiskParams = diskParams ?? (VirtualDiskParams ?? new PvhdVirtualDiskParams());
            // Passing null keeps whatever creation parameters the storage info already carries
            // rather than clearing them.
            VirtualDiskCreationParams = creationParams ?? VirtualDiskCreationParams;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the encryption parameters for the storage
        /// </summary>
        /// <value>The encryption parameters, or <b>null</b> if the storage has never been encrypted</value>
        [RaisedProperty]
        public EncryptionParams Encryption
        {
            get
            {
                lock (SyncRoot)
                {
                    return GetStoragePropertyValue<EncryptionParams>(JalderiaStorageProperty.Encryption);
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    SetStoragePropertyValue(JalderiaStorageProperty.Encryption, value);
                }

                // The notification is raised outside the lock so observers that read other
                // properties under SyncRoot cannot deadlock against this setter.
                NotifyPropertyChanged("Encryption");
            }
        }

        /// <summary>
        /// Gets or sets a credential used for encryption and decryption operations for the storage
        /// </summary>
        /// <value>
        /// A value representing the credential to use in encryption and decryption operations for the
        /// storage, or <b>null</b> if no encryption key has been associated with this storage.
        /// </value>
        [RaisedProperty]
        public StorageEncryptionCredential EncryptionCredential
        {
            get
            {
                lock (SyncRoot)
                {
                    // Only the credential's Host value is stored with the storage; the full
                    // credential is looked up again on every read, so a credential removed from
                    // the infrastructure reads back as null.
                    var encKeyFingerprint = GetStoragePropertyValue<string>(
                        JalderiaStorageProperty.EncryptionKey);
                    // The lookup compares Host with string.Equals, which is ordinal and
                    // case-sensitive, and the result is cast, so a matching credential of another
                    // credential type throws InvalidCastException.
                    return string.IsNullOrEmpty(encKeyFingerprint) ? null
                        : (StorageEncryptionCredential)Infrastructure.Credentials.FirstOrDefault(
                            cred => cred.Host.Equals(encKeyFingerprint));
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    // Clearing the key returns early from inside the lock, so setting null raises
                    // no EncryptionCredential change notification.
                    if (value == null)
                    {
                        ClearStoragePropertyValue(JalderiaStorageProperty.EncryptionKey);
                        return;
                    }

                    SetStoragePropertyValue(JalderiaStorageProperty.EncryptionKey, value.Host);
                }

                NotifyPropertyChanged("EncryptionCredential");
            }
        }

        /// <summary>
        /// Gets or sets the SIB (Storage Integration Bridge) storage that this storage is associated with
        /// </summary>
        /// <value>
        /// The computer registered in the infrastructure that acts as the SIB (Storage Integration Bridge)
        /// storage for this storage.
        /// </value>
        /// <exception cref="ApplicationException">
        /// No SIB storage has been set for this storage, or the computer it refers to is not
        /// registered in the infrastructure.
        /// </exception>
        [RaisedProperty]
        public Computer SibStorage
        {
            get
            {
                lock (SyncRoot)
                {
                    // The storage holds only the SIB computer's Id; an unset Id reads back as
                    // Guid.Empty and is reported as an exception rather than returned as null.
                    var computerId = GetStoragePropertyValue<Guid>(JalderiaStorageProperty.SIBuuid);
                    if (computerId == Guid.Empty)
                    {
                        throw new ApplicationException(string.Format(
                            "There are no computers in infrastructure with {0} Id", Guid.Empty));
                    }

                    Computer computer = Infrastructure.Computers.FirstOrDefault(c => c.Id == computerId);
                    if (computer == null)
                    {
                        throw new ApplicationException(
                            string.Format("There are no computers in infrastructure with {0} Id", computerId));
                    }
                    return computer;
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    // A null value throws NullReferenceException here, so the SIB association
                    // cannot be cleared through this setter.
                    SetStoragePropertyValue(JalderiaStorageProperty.SIBuuid, value.Id);
                }

                NotifyPropertyChanged("SibStorage");
            }
        }

        /// <summary>
        /// Gets or sets the virtual disk parameters for the storage
        /// </summary>
        /// <value>
        /// The virtual disk parameters for the storage, or <b>null</b> if the storage has
        /// never had virtual disk parameters set.
        /// </value>
        [RaisedProperty]
        public VirtualDiskParams VirtualDiskParams
        {
            get
            {
                lock (SyncRoot)
                {
                    return GetStoragePropertyValue<VirtualDiskParams>(JalderiaStorageProperty.VirtualDiskParams);
                }
            }

            // Null removes the stored entry instead of storing null, so the getter then reports
            // the property as never set.
            private set
            {
                lock (SyncRoot)
                {
                    if (value == null)
                    {
                        ClearStoragePropertyValue(JalderiaStorageProperty.VirtualDiskParams);
                    }
                    else
                    {
                        SetStoragePropertyValue(JalderiaStorageProperty.VirtualDiskParams, value);
                    }
                }

                NotifyPropertyChanged("VirtualDiskParams");
            }
        }
        
        /// <summary>
        /// Gets or sets the virtual disk creation parameters for the storage
        /// </summary>
        /// <value>
        /// The virtual disk creation parameters for the storage, or <b>null</b> if the storage has
        /// never had virtual disk parameters set.
        /// </value>
        [RaisedProperty]
        public VirtualDiskCreationParams VirtualDiskCreationParams
        {
            get
            {
                lock (SyncRoot)
                {
                    return GetStoragePropertyValue<VirtualDiskCreationParams>(JalderiaStorageProperty.VirtualDiskCreationParams);
                }
            }

            private set
            {
                lock (SyncRoot)
                {
                    if (value == null)
                    {
                        ClearStoragePropertyValue(JalderiaStorageProperty.VirtualDiskCreationParams);
                    }
                    else
                    {
                        SetStoragePropertyValue(JalderiaStorageProperty.VirtualDiskCreationParams, value);
                    }
                }

                NotifyPropertyChanged("VirtualDiskCreationParams");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Locates storages that can be added to the specified backup server's infrastructure
        /// </summary>
        /// <param name="backupServer">The backup server to locate the storages for</param>
        /// <param name="path">The path to retrieve storages from</param>
        /// <param name="recursive">
        /// If <b>true</b>, folders under the specified <see paramref="path"/> will be recursively checked for storages
        /// </param>
        /// <returns>An <see cref="IEnumerable{T}"/> containing all located storages</returns>
        public static IEnumerable<DiskStorage> LocateStorage(Computer backupServer, string path, bool recursive)
        {
            // Get the located raw storages
            var storageInfos = LocateStorage(backupServer, path, recursive, JalderiaStorageMediumType.disk);

            // Convert them to DiskStorage objects and return them
            return storageInfos.Select(sInfo =>
                {
                    var info = sInfo;
                    // Located storages are created as temporary and wrap the located storage info,
                    // so they are not saved to the infrastructure until added explicitly.
                    return new DiskStorage(
                        backupServer, sInfo.address, JalderiaStorageMediumType.disk, true, null, info, null);
                });
        }

        #endregion
    }
}
