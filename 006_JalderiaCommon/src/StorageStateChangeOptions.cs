/*
 * Bit values without [Flags]; combining both call sources gives 0x03.
 */
namespace Jalderia.Common
{
    public enum StorageStateChangeOptions: int
    {
        None                    = 0x00,
        IsCallFromAdminServer   = 0x01,
        IsCallFromBackupServer  = 0x02,
    }
}
