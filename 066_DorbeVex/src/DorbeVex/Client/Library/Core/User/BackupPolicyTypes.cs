/*
 * Policy types written as hex bit values, with None at zero.
 */
namespace DorbeVex.Client.Library.Core.User
{
    public enum BackupPolicyTypes
    {
        None = 0x00,
        Old = 0x01,
        New = 0x02
    }
}
