/*
 * Bit values for folder selections, so they can be combined; AllDocuments | AllImages gives 0x02 |
 * 0x04 = 6.
 */
namespace DorbeVex.Client.Library.Repositories
{
    public enum BackupPolicyWindowsFolders
    {
        None = 0,
        AllFixedDrives = 0x01,
        AllDocuments = 0x02,
        AllImages = 0x04,
        Custom = 0x08
    }
}
