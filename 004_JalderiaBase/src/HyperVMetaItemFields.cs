/*
 * Hyper-V item fields. The shared codes 1 to 4 come first, and the rest are written as tens plus
 * an offset.
 */
namespace Jalderia.Base
{
  public enum HyperVMetaItemFields
  {
    Name = 1,
    Text = 2,
    Container = 3,
    HasSubitems = 4,
    /// <summary>
    /// Values run 25 to 27, 32 to 33 and 40 to 47; for example, 4 * 10 + 7 gives 47 for
    /// HyperVServerName.
    /// </summary>
    HyperVEnabledState = 2 * 10 + 5,
    HyperVHealthState = 2 * 10 + 6,
    HyperVVhds = 2 * 10 + 7,
    HyperVMachineId = 3 * 10 + 2,
    HyperVMachineName = 3 * 10 + 3,
    HyperVMachineCreationTime = 4 * 10,
    HyperVMachineVersion = 4 * 10 + 1,
    HyperVMachineSnapshot = 4 * 10 + 2,
    HyperVMachineSnapshotNow = 4 * 10 + 3,
    HyperVMachineClustered = 4 * 10 + 4,
    HyperVMachineBackupPossible = 4 * 10 + 5,
    HyperVMachineSize = 4 * 10 + 6,
    HyperVServerName = 4 * 10 + 7,
  }
}
