/*
 * Managed object kinds numbered from 1 in alphabetical order, with Unknown as zero. Host is an
 * alias of HostSystem, value 8.
 */
namespace Jalderia.Base
{
  public enum ManagedObjectType
  {
    Unknown = 0,
    ClusterComputeResource,
    ComputeResource,
    Datacenter,
    Datastore,
    DistributedVirtualPortgroup,
    DistributedVirtualSwitch,
    Folder,
    HostSystem,
    Network,
    ResourcePool,
    StoragePod,
    VirtualApp,
    VirtualMachine,
    VmwareDistributedVirtualSwitch,
    Host = HostSystem,
  }
}
