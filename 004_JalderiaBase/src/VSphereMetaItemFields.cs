/*
 * vSphere item fields: None and the shared codes 0 to 4, then inventory fields from 1000 to 1015.
 */
namespace Jalderia.Base
{
  public enum VSphereMetaItemFields
  {
    None = 0,
    Name = 1,
    Text = 2,
    Container = 3,
    HasSubitems = 4,
    MorefId = 1000,
    InstanceUuid = 1001,
    AboutInfo = 1002,
    ChildItems = 1003,
    Parent = 1004,
    MorefType = 1005,
    ResourcePool = 1006,
    Datastore = 1007,

    HostSystem = 1008,

    VirtualAppParentFolder = 1009,

    ChildTypes = 1010,

    HostFolder = 1011,
    VmFolder = 1012,
    DatastoreFolder = 1013,

    ParentVApp = 1014,

    Datastores = 1015,

    // marks volume items for re-indexing
    IncludeVolumeForBackup = 1200,
    /// <summary>
    /// Together with IncludeVolumeForBackup, the three volume markers occupy 1200 to 1202, apart
    /// from the inventory range.
    /// </summary>
    IncludeVolumeForAttachRestore = 1201,
    IncludeVolumeForOverwriteRestore = 1202,
  }
}
