/*
 * Holds a user name and password for a mount point, both as plain strings.
 */
namespace VALSAFEN.Contracts.Pelnotia.Internal.BackupServerService
{
    public class MountPointCredentials
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
