/*
 * Declares the internal WCF contract for backup-server work: retention policies, replication
 * users, used-space sync, mount points and metadata or backup servers, registered as
 * Internal_BackupServerService. Lookups take either a backup server name or a backup cluster name,
 * with parallel pairs such as GetMountPoints and GetMountPointsByBackupCluster. The interface
 * extends IDisposable, so a proxy typed as it can be released with a using block.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService;
using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService.Requests;
using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService.Results;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.Internal.BackupServerService
{
	[ServiceContract]
    [EndpointIdentifier("Internal_BackupServerService")]
    public interface IBackupServerService : IDisposable
	{
        [OperationContract]
        List<CloudBackupRetentionPolicy> GetCloudRetentionPolicies(string backupServer);

        [OperationContract]
        List<string> GetUsersForReplication(string backupServer);

        [OperationContract]
        GetUsersForReplicationToAnotherDcResult GetUsersForReplicationToAnotherDc(GetUsersForReplicationToAnotherDcRequest request);

        /// <summary>
        /// Both synchronize calls return void and send a whole list in one call, so the caller
        /// learns of failure only through a fault.
        /// </summary>
        [OperationContract]
        void SynchronizeUsedSpace(List<BackupDataItem> backupData);

        [OperationContract]
        void SynchronizeRawUsedSpace(List<RawBackupDataItem> rawBackupData);

        [OperationContract]
        List<MountPoint> GetMountPoints(string backupServer);

        [OperationContract]
        List<MountPoint> GetMountPointsByBackupCluster(string backupCluster);

        [OperationContract]
        int AddMountPoint(MountPoint mountPoint, string backupServer);

        [OperationContract]
        void UpdateMountPoint(MountPoint mountPoint);

        [OperationContract]
        List<BackupMetadataServer> GetBackupMetadataServers(string backupServer);

        [OperationContract]
        GetLatestNversionsToKeepSettingsResult GetLatestNversionsToKeepSettings(GetLatestNversionsToKeepSettingsRequest request);

        /// <summary>
        /// Names the mount point by integer id rather than by object, and sets one of the three
        /// MountPointMigrationStatus values.
        /// </summary>
        [OperationContract]
        void SetMountPointMigrationStatus(int mountPointId, MountPointMigrationStatus status);

        [OperationContract]
        List<BackupMetadataServer> GetMetadataServersByBackupCluster(string backupCluster);

        [OperationContract]
        List<DataContracts.PelnotiaApi.BackupServerService.BackupServer> GetBackupServersByBackupCluster(string backupCluster);

        [OperationContract]
        GetUsersWithRetentionPolicyResult GetUsersWithRetentionPolicy(GetUsersWithRetentionPolicyRequest request);

        [OperationContract]
        BackupMetadataServer GetBackupMetadataServerById(int backupMetadataServerId);

    }
}
