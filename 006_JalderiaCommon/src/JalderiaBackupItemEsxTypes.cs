namespace Jalderia.Common
{
    /// <summary>
    /// AboutInfo and VirtualDisk are listed as non-selectable. Values are implicit, so inserting a
    /// member shifts every value after it.
    /// </summary>
    public enum JalderiaBackupItemEsxTypes
    {
        /// <summary>
        /// Unknown VMWare item is often not counted as a problem.
        /// </summary>
        Unknown,

        /// <summary>
        /// VMWare cluster with several ESX hosts member.
        /// </summary>
        ClusterComputeResource,

        /// <summary>
        /// VMWare host ESX/ESXi itself (cluster or stand-alone).
        /// </summary>
        ComputeResource,

        /// <summary>
        /// VMWare datacenter with host environment, storages, etc.
        /// </summary>
        Datacenter,

        /// <summary>
        /// VMWare connected data storage (VMFS or NFS).
        /// </summary>
        Datastore,

        /// <summary>
        /// VMWare connected group of distributed virtual switches.
        /// </summary>
        DistributedVirtualPortgroup,

        /// <summary>
        /// VMWare connected distributed (with fault tolerance) group
        /// of switches for multiple hosts.
        /// </summary>
        DistributedVirtualSwitch,

        /// <summary>
        /// Logical group of VMWare objects.
        /// </summary>
        Folder,

        /// <summary>
        /// VM (virtual machine) host - smaller than a cluster.
        /// </summary>
        HostSystem,

        /// <summary>
        /// VMWare network factory.
        /// </summary>
        Network,

        /// <summary>
        /// VM (virtual machine) resource pool.
        /// </summary>
        ResourcePool,

        /// <summary>
        /// Several VMWare data storages pool.
        /// </summary>
        StoragePod,

        /// <summary>
        /// VMWare virtual application.
        /// </summary>
        VirtualApp,

        /// <summary>
        /// Target - virtual machine.
        /// </summary>
        VirtualMachine,

        /// <summary>
        /// VMWare distributed virtual switch.
        /// </summary>
        VmwareDistributedVirtualSwitch,

        /// <summary>
        /// Growable general VM (virtual machine) info on ESX/ESXi host or
        /// VMWare web-service store.
        /// Non-selectable!
        /// </summary>
        AboutInfo,

        /// <summary>
        /// Virtual disk from vmdk collection.
        /// Non-selectable!
        /// </summary>
        VirtualDisk,
    }
}
