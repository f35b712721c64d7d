/*
 * Describes a storage mount point with its path, optional credentials, status, type, storage type
 * and migration state, and gives two text forms for logging.
 */
using VALSAFEN.Contracts.Pelnotia.UserAccount;

namespace VALSAFEN.Contracts.Pelnotia.Internal.BackupServerService
{
    public class MountPoint
    {
        public int Id { get; set; }

        public string Path { get; set; }

        public MountPointCredentials Credentials { get; set; }

        public MountPointStatus Status { get; set; }

        public MountPointType Type { get; set; }

        public string Notes { get; set; }
        public MountPointMigrationStatus MigrationStatus { get; set; }

        public int BackupClusterID { get; set; }

        public StorageType StorageType { get; set; }
        public string ExtendedCredentials { get; set; }

        public string ContainerExtender { get; set; }

        /// <summary>
        /// Shows credentials only as HasCredentials true or false, so the user name and password
        /// never reach the text; Notes, ExtendedCredentials and ContainerExtender are left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("MountPoint(Id=[{0}], Path=[{1}], HasCredentials=[{2}], Status=[{3}], Type=[{4}], StorageType=[{5}], MigrationStatus=[{6}])", Id, Path, Credentials != null, Status, Type, StorageType, MigrationStatus);
        }

        /// <summary>
        /// Compact Id:Path form; Id 7 with Path /data gives 7:/data.
        /// </summary>
        public string ToStringShort()
        {
            return $"{Id}:{Path}";
        }
    }
}
