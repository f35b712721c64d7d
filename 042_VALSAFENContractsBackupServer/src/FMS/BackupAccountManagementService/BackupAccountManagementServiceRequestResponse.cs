/*
 * Data contracts for listing a user's migration artifacts and for asking for a download link to
 * one of them. A list reply holds MigrationArtifactInfo entries whose installation id, system name
 * hash, instance id, kind and key id match the download request's fields one for one. An entry
 * plus a user name is therefore enough to fill a download request. Both result types carry a
 * MethodResult beside their payload.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupAccountManagementService
{
    [DataContract(Namespace = "dorbevex.com")]
    public class GetMigrationArtifactDownloadUrlRequest
    {
        [DataMember(IsRequired = true)] public string UserName { get; set; }

        [DataMember(IsRequired = true)]
        public Guid InstallationId { get; set; }

        [DataMember(IsRequired = true)] public string SystemNameHash { get; set; }

        [DataMember(IsRequired = true)]
        public Guid MigrationInstanceId { get; set; }

        /// <summary>
        /// Kind uses the RDSS enum, so this contract shares its wire names with the upload
        /// contracts there.
        /// </summary>
        [DataMember(IsRequired = true)]
        public RDSS.MigrationArtifactKind Kind { get; set; }

        [DataMember(IsRequired = true)] public string MigrationKeyId { get; set; }
    }

    [DataContract(Namespace = "dorbevex.com")]
    public class GetMigrationArtifactDownloadUrlResult : IMethodResultKeeperStrict
    {
        /// <summary>
        /// These result members have no IsRequired, so a reply missing any of them still
        /// deserializes. Strings come back null, and ExpiresUtc reads DateTime.MinValue.
        /// </summary>
        [DataMember()] public MethodResult Result { get; set; }

        [DataMember()] public string ObjectName { get; set; }

        [DataMember()] public string Method { get; set; }

        [DataMember()] public string Url { get; set; }

        [DataMember()] public DateTime ExpiresUtc { get; set; }
    }

    [DataContract(Namespace = "dorbevex.com")]
    public class ListMigrationArtifactsRequest
    {
        [DataMember(IsRequired = true)] public string UserName { get; set; }
    }

    [DataContract(Namespace = "dorbevex.com")]
    public class MigrationArtifactInfo
    {
        [DataMember(IsRequired = true)] public Guid InstallationId { get; set; }

        [DataMember(IsRequired = true)] public string SystemNameHash { get; set; }

        [DataMember(IsRequired = true)] public Guid MigrationInstanceId { get; set; }

        [DataMember(IsRequired = true)] public RDSS.MigrationArtifactKind Kind { get; set; }

        [DataMember(IsRequired = true)] public string MigrationKeyId { get; set; }

        [DataMember(IsRequired = true)] public string ObjectName { get; set; }

        [DataMember(IsRequired = true)] public long SizeInBytes { get; set; }

        [DataMember(IsRequired = true)] public DateTime UploadedUtc { get; set; }
    }

    [DataContract(Namespace = "dorbevex.com")]
    public class ListMigrationArtifactsResult : IMethodResultKeeperStrict
    {
        [DataMember()] public MethodResult Result { get; set; }

        [DataMember()] public List<MigrationArtifactInfo> Artifacts { get; set; }
    }
}
