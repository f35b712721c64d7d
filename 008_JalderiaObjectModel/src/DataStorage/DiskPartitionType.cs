/*
 * Lists volume partitioning kinds, with DiskOffset as zero.
 */
namespace Jalderia.ObjectModel.DataStorage
{
    public enum DiskPartitionType
    {
        DiskOffset,
        LDM,
        LVM,
    }
}
