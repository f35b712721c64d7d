using System;
using Jalderia.Common;

namespace Jalderia.Sdk.Storages
{
    /// <summary>
    /// Describes the properties of a path on an ESX host
    /// </summary>
    public sealed class EsxStorageProperties
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EsxStorageProperties"/> class
        /// </summary>
        /// <param name="advancedTransportModes">
        /// the advanced VDDK mode that the Vmware client is set to use for virtual disk transport over the network
        /// </param>
        /// <param name="hostPath">
        /// The path to the ESX host, in the form "/path/to/host", ie "/Datacenter/esx01.local.com"
        /// </param>
        /// <param name="resourcePoolPath">
        /// The path to the resource pool that virtual machines run on in the form
        /// "/my_cluster/resource_pool1/resource_pool2", ie "/TestCluster/MyResourcePool"
        /// </param>
        /// <param name="folderPath">
        /// The path to the folder that virtual machines are stored within, in the form
        /// "/Vm Folder1/Vm Folder 2", ie "/Datacenter/vm"
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="hostPath"/> is <see langword="null"/> or white space. <i>-or-</i>
        /// <paramref name="resourcePoolPath"/> is <see langword="null"/> or white space. <i>-or-</i>
        /// <paramref name="folderPath"/> is <see langword="null"/> or white space
        /// </exception>
        public EsxStorageProperties(string advancedTransportModes,
                                    string hostPath, string resourcePoolPath, string folderPath)
        {
            // All three paths must be non-blank for public construction; the internal constructor
            // below copies stored values without these checks.
            if (string.IsNullOrWhiteSpace(hostPath))
                throw new ArgumentNullException("hostPath", "host path cannot be null or white space");

            if (string.IsNullOrWhiteSpace(resourcePoolPath))
                throw new ArgumentNullException("resourcePoolPath", "resource pool path cannot be null or white space");

            if (string.IsNullOrWhiteSpace(folderPath))
                throw new ArgumentNullException("folderPath", "Vm folder path cannot be null or white space");

            AdvancedTransportModes = advancedTransportModes;
            HostPath = hostPath;
            ResourcePoolPath = resourcePoolPath;
            FolderPath = folderPath;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EsxStorageProperties"/> class
        /// </summary>
        /// <param name="jalderiaStorageProperties">An internal JALDERIA representation of the properties</param>
        internal EsxStorageProperties(JalderiaEsxStorageProperies jalderiaStorageProperties)
        {
            // Copies values as stored, so the resulting paths may be null or blank.
            AdvancedTransportModes = jalderiaStorageProperties.advancedTransportModes;
            HostPath = jalderiaStorageProperties.hostPath;
            ResourcePoolPath = jalderiaStorageProperties.resourcePoolPath;
            FolderPath = jalderiaStorageProperties.vmFolderPath;
        }

        /// <summary>
        /// Gets the advance VDDK mode that the VDDK client should use for virtual disk
        /// transport over the network
        /// </summary>
        public string AdvancedTransportModes { get; private set; }

        /// <summary>
        /// Gets the path to the ESX host, in the form "/path/to/host", ie "/Datacenter/esx01.local.com",
        /// </summary>
        public string HostPath { get; private set; }

        /// <summary>
        /// Gets the path to the resource pool that virtual machines run on in the form
        /// "/my_cluster/resource_pool1/resource_pool2", ie "/TestCluster/MyResourcePool"
        /// </summary>
        public string ResourcePoolPath { get; private set; }

        /// <summary>
        /// Gets the path to the folder that virtual machines are stored within, in the form
        /// "/Vm Folder1/Vm Folder 2", ie "/Datacenter/vm"
        /// </summary>
        public string FolderPath { get; private set; }

        /// <summary>
        /// Convert to JALDERIA representation
        /// </summary>
        /// <returns>JALDERIA representation</returns>
        internal JalderiaEsxStorageProperies ToJalderiaConnectionParams()
        {
            // Produces a new instance on every call, so changes to it do not affect this object.
            return new JalderiaEsxStorageProperies()
                       {
                           advancedTransportModes = AdvancedTransportModes,
                           hostPath = HostPath,
                           resourcePoolPath = ResourcePoolPath,
                           vmFolderPath = FolderPath
                       };
        }
    }
}
