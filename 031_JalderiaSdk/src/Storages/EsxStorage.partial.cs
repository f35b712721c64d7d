using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Jalderia.Common;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Security;

namespace Jalderia.Sdk.Storages
{
    /// <summary>
    /// Represents an ESX datastore that has storage available, which can be backed up to
    /// for a heterogenous environment.
    /// </summary>
    /// <remarks>
    /// <para>
    /// ESX storages represent datastores available in a VMWare vCenter Server or standalone VMware ESX
    /// Server.
    /// </para>
    /// <para>
    /// The following properties support change notifications that can be observed:
    /// <list type="bullet">
    /// <item>
    ///     <description>
    ///     <see cref="Jalderia.Sdk.Messaging.RaisedProperty">Distinct</see>:
    ///     <see cref="AdvancedTransportModes"/>, <see cref="HostPath"/>,
    ///     <see cref="ResourcePoolPath"/>, <see cref="VmFolderPath"/>, <see cref="Endpoint"/>
    ///     </description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    public sealed class EsxStorage : Storage
    {
        /// <summary>
        /// Registers this type's [RaisedProperty] members with the notification infrastructure once
        /// per type.
        /// </summary>
        static EsxStorage(){InfrastructureObservableObject.AddRaisedProperties(typeof(EsxStorage));}

        #region Ctors

        /// <summary>
        /// Initializes a new instance of <see cref="EsxStorage"/> class
        /// </summary>
        /// <param name="backupServer">
        /// The backup server that the storage is, or will be, associated with
        /// </param>
        /// <param name="address">
        /// The address of the datastore in the form "[datastore name]", ie "[Datastore 1]"
        /// </param>
        /// <param name="hostPath">
        /// The path to the ESX host in the form "/cluster name/ESX host name", ie "/Datacenter/esx01.local.com",
        /// use <see langword="null"/> if the host is part of the cluster root folder/resource pool, ie "/MyCluster"
        /// </param>
        /// <param name="resourcePoolPath">
        /// The path to the resource pool that virtual machines run on in the form
        /// "/my_cluster/resource_pool1/resource_pool2", ie "/TestCluster/MyResourcePool"
        /// </param>
        /// <param name="virtualMachineFolderPath">
        /// The path to the folder that the virtual machines are stored within, in the form
        /// "/Vm Folder1/Vm Folder 2", ie "/Datacenter/vm", use <see langword="null"/> for
        /// the root folder, ie "/MyCluster"
        /// </param>
        public EsxStorage(Computer backupServer, string address,
            string hostPath, string resourcePoolPath, string virtualMachineFolderPath)
            : this(backupServer, address, hostPath, resourcePoolPath, virtualMachineFolderPath, false)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="EsxStorage"/> class
        /// </summary>
        /// <param name="backupServer">The backup server that the storage is associated with</param>
        /// <param name="storageInfo">The underlying <see cref="JalderiaStorageInfo">object</see>
        /// that represents the storage within the application infrastructure</param>
        internal EsxStorage(Computer backupServer, JalderiaStorageInfo storageInfo)
            : this(backupServer, storageInfo.address, storageInfo.properties != null &&
                            storageInfo.properties.ContainsKey(JalderiaStorageProperty.ESXConnectionParams.ToString())
                                ? ((JalderiaEsxStorageProperies)
                                    storageInfo.properties[JalderiaStorageProperty.ESXConnectionParams.ToString()]).hostPath
                                : string.Empty,
                storageInfo.properties != null &&
                storageInfo.properties.ContainsKey(JalderiaStorageProperty.ESXConnectionParams.ToString())
                    ? ((JalderiaEsxStorageProperies)
                        storageInfo.properties[JalderiaStorageProperty.ESXConnectionParams.ToString()]).resourcePoolPath
                    : string.Empty,
                storageInfo.properties != null &&
                storageInfo.properties.ContainsKey(JalderiaStorageProperty.ESXConnectionParams.ToString())
                    ? ((JalderiaEsxStorageProperies)storageInfo.properties[JalderiaStorageProperty.ESXConnectionParams.ToString()]).vmFolderPath
                    : string.Empty, false, storageInfo)
        { }

        /// <summary>
        /// All public and internal constructors funnel here; the three path arguments always
        /// overwrite the paths held in any supplied storage info, while other connection fields in
        /// it, such as the advanced transport modes, are preserved.
        /// </summary>
        private EsxStorage(Computer backupServer, string address,
            string hostPath, string resourcePoolPath, string virtualMachineFolderPath,
            bool isTemporary = false, JalderiaStorageInfo storageInfo = default(JalderiaStorageInfo))
            : base(backupServer, address, JalderiaStorageMediumType.ESX, isTemporary, storageInfo)
        {
            // Set up proper storage properties
            var connectionParams = new JalderiaEsxStorageProperies();
            // The storage info parameter is checked here because this.storageInfo, set by the base
            // constructor, is the copy that receives the merged connection parameters below.
            if (storageInfo.properties != null &&
                storageInfo.properties.ContainsKey(JalderiaStorageProperty.ESXConnectionParams.ToString()))
            {
                // A cast failure here means the ESXConnectionParams entry holds some other type
                // than the ESX connection parameters.
                connectionParams = (JalderiaEsxStorageProperies)storageInfo.properties[JalderiaStorageProperty.ESXConnectionParams.ToString()];
            }

            connectionParams.hostPath = hostPath;
            connectionParams.resourcePoolPath = resourcePoolPath;
            connectionParams.vmFolderPath = virtualMachineFolderPath;

            // A default storage info has no property table, so one is created before the
            // connection parameters are written.
            if (this.storageInfo.properties == null) { this.storageInfo.properties = new Hashtable(); }
            this.storageInfo.properties[JalderiaStorageProperty.ESXConnectionParams.ToString()] = connectionParams;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the advanced VDDK mode that the VDDK client is set to use for virtual disk transport over the network
        /// </summary>
        /// <value>
        /// Represents the advanced VDDK mode that the VDDK client is set to use for virtual disk transport over the network,
        /// or <b>null</b> if the storage has never had an advanced mode set.
        /// </value>
        [RaisedProperty]
        public string AdvancedTransportModes
        {
            get
            {
                lock (SyncRoot)
                {
                    // This read throws if the ESX connection parameters are missing only if the
                    // generic getter does; the constructor always stores them, so they are present
                    // for every instance built here.
                    return GetStoragePropertyValue<JalderiaEsxStorageProperies>(JalderiaStorageProperty.ESXConnectionParams).advancedTransportModes;
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    // The connection parameters are read, changed and written back as a whole;
                    // writing only the field would leave the stored entry unchanged if the getter
                    // returns a copy.
                    var connectionParams = GetStoragePropertyValue<JalderiaEsxStorageProperies>(JalderiaStorageProperty.ESXConnectionParams);
                    connectionParams.advancedTransportModes = value;
                    SetStoragePropertyValue(JalderiaStorageProperty.ESXConnectionParams, connectionParams);
                }

                NotifyPropertyChanged("AdvancedTransportModes");
            }
        }

        /// <summary>
        /// Gets or sets the endpoint through which the ESX datastore is accessed
        /// </summary>
        /// <value>
        /// The endpoint registered in the infrastructure, or <b>null</b> if no endpoint has been
        /// associated with this storage.
        /// </value>
        /// <exception cref="ArgumentNullException">
        /// The value applied is not registered in the infrastructure.
        /// </exception>
        [RaisedProperty]
        public Endpoint Endpoint
        {
            get
            {
                lock (SyncRoot)
                {
                    // An unset endpoint Id reads as Guid.Empty, which matches no registered
                    // endpoint, so the getter returns null instead of throwing.
                    Guid esxEndpointId = GetStoragePropertyValue<Guid>(JalderiaStorageProperty.ESXEndpointId);
                    return Infrastructure.Endpoints.FirstOrDefault(c => c.EndpointId == esxEndpointId);
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    if (value == null)
                    {
                        ClearStoragePropertyValue(JalderiaStorageProperty.ESXEndpointId);
                    }
                    else
                    {
                        // An endpoint with an empty Id has not been registered, and storing it
                        // would make the getter return null.
                        if (value.EndpointId == Guid.Empty)
                            throw new ArgumentNullException("Endpoint", "endpoint must be registred in infrastructure");

                        SetStoragePropertyValue(JalderiaStorageProperty.ESXEndpointId, value.EndpointId);
                    }
                }

                NotifyPropertyChanged("Endpoint");
            }
        }

        /// <summary>
        /// Gets a path to the ESX host in the form "/cluster name/ESX host name",
        /// use <see langword="null"/> if the host is part of the cluster root folder/resource pool
        /// </summary>
        /// <value>
        /// A path to the ESX host in the form "/cluster name/ESX host name", ie "/Datacenter/esx01.local.com",
        /// use <see langword="null"/> if the host is part of the cluster root folder/resource pool, ie "/MyCluster"
        /// </value>
        [RaisedProperty]
        public string HostPath
        {
            get
            {
                lock (SyncRoot)
                {
                    return GetStoragePropertyValue<JalderiaEsxStorageProperies>(JalderiaStorageProperty.ESXConnectionParams).hostPath;
                }
            }

            private set
            {
                lock (SyncRoot)
                {
                    // Unlike the constructors, which accept null or empty paths, this setter
                    // rejects blank values.
                    if (string.IsNullOrWhiteSpace(value))
                        throw new ArgumentNullException("value", "host path cannot be null or white space");

                    var connectionParams = GetStoragePropertyValue<JalderiaEsxStorageProperies>(JalderiaStorageProperty.ESXConnectionParams);
                    connectionParams.hostPath = value;
                    SetStoragePropertyValue(JalderiaStorageProperty.ESXConnectionParams, connectionParams);
                }

                NotifyPropertyChanged("HostPath");
            }
        }

        /// <summary>
        /// Gets the path to the resource pool that virtual machines run on in the form
        /// "/my_cluster/resource_pool1/resource_pool2".
        /// </summary>
        /// <value>
        /// A path to the resource pool that virtual machines run on in the form
        /// "/my_cluster/resource_pool1/resource_pool2", ie "/TestCluster/MyResourcePool"
        /// </value>
        [RaisedProperty]
        public string ResourcePoolPath
        {
            get
            {
                lock (SyncRoot)
                {
                    return GetStoragePropertyValue<JalderiaEsxStorageProperies>(JalderiaStorageProperty.ESXConnectionParams).resourcePoolPath;
                }
            }

            private set
            {
                lock (SyncRoot)
                {
                    if (string.IsNullOrWhiteSpace(value))
                        throw new ArgumentNullException("value", "resource pool path cannot be null or white space");

                    var connectionParams = GetStoragePropertyValue<JalderiaEsxStorageProperies>(JalderiaStorageProperty.ESXConnectionParams);
                    connectionParams.resourcePoolPath = value;
                    SetStoragePropertyValue(JalderiaStorageProperty.ESXConnectionParams, connectionParams);
                }

                NotifyPropertyChanged("ResourcePoolPath");
            }
        }

        /// <summary>
        /// Gets the path to the folder that the virtual machines are stored within, in the form
        /// "/Vm Folder1/Vm Folder 2".
        /// </summary>
        /// <value>
        /// A path to the folder that the virtual machines are stored within, in the form
        /// "/Vm Folder1/Vm Folder 2", ie "/Datacenter/vm", use <see langword="null"/> for
        /// the root folder, ie "/MyCluster"
        /// </value>
        [RaisedProperty]
        public string VmFolderPath
        {
            get
            {
                lock (SyncRoot)
                {
                    return GetStoragePropertyValue<JalderiaEsxStorageProperies>(JalderiaStorageProperty.ESXConnectionParams).vmFolderPath;
                }
            }

            private set
            {
                lock (SyncRoot)
                {
                    if (string.IsNullOrWhiteSpace(value))
                        throw new ArgumentNullException("value", "Vm folder path cannot be null or white space");

                    var connectionParams = GetStoragePropertyValue<JalderiaEsxStorageProperies>(JalderiaStorageProperty.ESXConnectionParams);
                    connectionParams.vmFolderPath = value;
                    SetStoragePropertyValue(JalderiaStorageProperty.ESXConnectionParams, connectionParams);
                }

                NotifyPropertyChanged("VmFolderPath");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Locate esx storages that can be added to the specified backup server's infrastructure
        /// </summary>
        /// <param name="backupServer">The backup server to locate storages for</param>
        /// <param name="datastorePath">The datastore path to retrieve storages from</param>
        /// <param name="recursive">
        /// If true, folders under the specified <see paramref="datastorePath"/> will be recursively
        /// checked for storages
        /// </param>
        /// <param name="endpoint">
        /// The endpoint to the VMWare ESX Server / ESXi Server that the located storages are
        /// available through
        /// </param>
        /// <param name="storageProperties">The storage properties for connection to the VMWare ESX Server / ESXi Server</param>
        /// <returns>An <see cref="IEnumerable{T}"/> containing all located storages</returns>
        /// <exception cref="ArgumentNullException"><paramref name="endpoint"/> is <b>null</b></exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="endpoint"/> is not registered in the application infrastructure
        /// </exception>
        public static IEnumerable<EsxStorage>
            LocateStorage(Computer backupServer, string datastorePath, bool recursive,
                          Endpoint endpoint, EsxStorageProperties storageProperties)
        {
            if (endpoint == null)
                throw new ArgumentNullException("endpoint");

            if (endpoint.EndpointId == Guid.Empty)
                throw new ArgumentException("Endpoint must be registered in infrastructure", "endpoint");

            // The endpoint Id and connection parameters are passed to discovery so the located
            // storages are found through that endpoint with those settings.
            var esxProperties = new Hashtable
                {
                    {JalderiaStorageProperty.ESXEndpointId.ToString(), endpoint.EndpointId},
                    {JalderiaStorageProperty.ESXConnectionParams.ToString(), storageProperties.ToJalderiaConnectionParams()}
                };

            var info = LocateStorage(backupServer, datastorePath, recursive, JalderiaStorageMediumType.ESX, esxProperties);
            // Each located storage takes its paths from its own discovered connection parameters,
            // defaulting to empty strings when none were returned, and is created as temporary.
            return info.Select(
                sInfo =>
                new EsxStorage(
                    backupServer, sInfo.address,

                    sInfo.properties != null &&
                    sInfo.properties.ContainsKey(JalderiaStorageProperty.ESXConnectionParams.ToString())
                        ? ((JalderiaEsxStorageProperies)
                            sInfo.properties[JalderiaStorageProperty.ESXConnectionParams.ToString()]).hostPath
                        : string.Empty,

                    sInfo.properties != null &&
                    sInfo.properties.ContainsKey(JalderiaStorageProperty.ESXConnectionParams.ToString())
                        ? ((JalderiaEsxStorageProperies)
                            sInfo.properties[JalderiaStorageProperty.ESXConnectionParams.ToString()]).resourcePoolPath
                        : string.Empty,

                    sInfo.properties != null &&
                    sInfo.properties.ContainsKey(JalderiaStorageProperty.ESXConnectionParams.ToString())
                        ? ((JalderiaEsxStorageProperies)
                            sInfo.properties[JalderiaStorageProperty.ESXConnectionParams.ToString()]).vmFolderPath
                        : string.Empty, true, sInfo));
        }
        #endregion
    }
}
