/*
 * Names one device for migration requests by its installation id, system name and migration
 * instance id. The constructor rejects an empty installation or instance id and a null or empty
 * system name, so every instance carries all three. Current takes the instance id from the shared
 * configuration.
 */
using System;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// What a request names a device as: the installation's id, its system name, and the
    /// migration instance id (see <see cref="Config.MigrationInstanceId"/>).
    /// </summary>
    public class MigrationDevice
    {
        public MigrationDevice(Guid installationId, string systemName, Guid migrationInstanceId)
        {
            if(installationId == Guid.Empty)
            {
                throw new ArgumentException("The installation id is required.", nameof(installationId));
            }

            if(migrationInstanceId == Guid.Empty)
            {
                throw new ArgumentException("The migration instance id is required.", nameof(migrationInstanceId));
            }

            InstallationId     = installationId;
            SystemName         = Guard.AgainstNullOrEmpty(systemName, nameof(systemName));
            MigrationInstanceId = migrationInstanceId;
        }

        public Guid InstallationId { get; }

        public string SystemName { get; }

        public Guid MigrationInstanceId { get; }

        public static MigrationDevice Current(Guid installationId, string systemName)
        {
            // If the configured migration instance id is still empty, the constructor throws here.
            return new MigrationDevice(installationId, systemName, Config.Instance.MigrationInstanceId);
        }

        public override string ToString()
        {
            // The "N" format gives 32 hex digits with no hyphens, so the result is always 65
            // characters. The system name is left out.
            return $"{InstallationId:N}/{MigrationInstanceId:N}";
        }
    }
}
