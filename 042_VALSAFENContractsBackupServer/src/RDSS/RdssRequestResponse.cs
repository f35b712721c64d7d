/*
 * Data contracts for two calls: one returns temporary cloud storage credentials, and the other
 * returns a signed upload target for a migration artifact. Each result pairs a required status
 * enum with a payload that is optional on the wire, so the payload may be absent when the status
 * is not Success. Every contract sets both its name and its namespace explicitly. Renaming or
 * moving a C# type therefore leaves the wire format unchanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.BackupServer.RDSS.tempuri.org;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Name = "GetAwsTemporaryCredentialsResultEnum", Namespace = "http://tempuri.org/")]
    public enum GetAwsTemporaryCredentialsResultEnum
    {
        /// <summary>
        /// DataContractSerializer writes enum members by name, so renaming a member breaks peers,
        /// while the numbers matter only in process. The two status enums agree only up to
        /// InvalidUserNameOrPassword. For example, casting the upload status ArtifactTooLarge (3)
        /// to this enum yields UnexpectedError.
        /// </summary>
        [EnumMember] Success = 0,
        [EnumMember] InvalidInputParameters = 1,
        [EnumMember] InvalidUserNameOrPassword = 2,
        [EnumMember] UnexpectedError = 3
    }

    [DataContract(Name = "GetMigrationArtifactUploadUrlResultEnum", Namespace = "http://tempuri.org/")]
    public enum GetMigrationArtifactUploadUrlResultEnum
    {
        [EnumMember] Success = 0,
        [EnumMember] InvalidInputParameters = 1,
        [EnumMember] InvalidUserNameOrPassword = 2,
        [EnumMember] ArtifactTooLarge = 3,
        [EnumMember] NotConfigured = 4,
        [EnumMember] UnexpectedError = 5
    }

    [DataContract(Name = "MigrationArtifactKind", Namespace = "http://tempuri.org/")]
    public enum MigrationArtifactKind
    {
        /// <summary>
        /// These names are also the wire values of Kind in the FMS download and list contracts,
        /// which reuse this enum.
        /// </summary>
        [EnumMember] Snapshot = 0,
        [EnumMember] SettingsGeneral = 1,
        [EnumMember] SettingsFilesAndFolders = 2
    }

    [DataContract(Name = "GetAwsTemporaryCredentialsRequest", Namespace = "http://tempuri.org/")]
    public class GetAwsTemporaryCredentialsRequest : SecureRequest
    {
        [DataMember(IsRequired = false)]
        public string SessionId { get; set; }
    }

    [DataContract(Name = "AwsTemporaryCredentialsInfo", Namespace = "http://tempuri.org/")]
    public class AwsTemporaryCredentialsInfo
    {
        [DataMember(IsRequired = false)]
        public string BucketName { get; set; }

        [DataMember(IsRequired = false)]
        public string UploadPhysicalPath { get; set; }

        [DataMember(IsRequired = false)]
        public string Region { get; set; }

        [DataMember(IsRequired = false)]
        public string ObjectKeyPrefix { get; set; }

        [DataMember(IsRequired = false)]
        public string SessionId { get; set; }

        [DataMember(IsRequired = false)]
        public string AccessKeyId { get; set; }

        /// <summary>
        /// SecretAccessKey and SessionToken are plain members of this contract, so anything that
        /// logs or persists the whole object stores the secret too.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string SecretAccessKey { get; set; }

        [DataMember(IsRequired = false)]
        public string SessionToken { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime ExpirationUtc { get; set; }
    }

    [DataContract(Name = "GetAwsTemporaryCredentialsResult", Namespace = "http://tempuri.org/")]
    public class GetAwsTemporaryCredentialsResult
    {
        [DataMember(IsRequired = true)]
        public GetAwsTemporaryCredentialsResultEnum Result { get; set; }

        [DataMember(IsRequired = false)]
        public AwsTemporaryCredentialsInfo Credentials { get; set; }
    }

    [DataContract(Name = "GetMigrationArtifactUploadUrlRequest", Namespace = "http://tempuri.org/")]
    public class GetMigrationArtifactUploadUrlRequest : SecureRequest
    {
        [DataMember(IsRequired = true)]
        public MigrationArtifactKind Kind { get; set; }

        [DataMember(IsRequired = true)]
        public Guid InstallationId { get; set; }

        /// <summary>
        /// Uploads send the plain SystemName, while the FMS download and list contracts carry
        /// SystemNameHash instead.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        [DataMember(IsRequired = true)]
        public Guid MigrationInstanceId { get; set; }

        [DataMember(IsRequired = true)]
        public string MigrationKeyId { get; set; }

        [DataMember(IsRequired = true)]
        public long ContentLength { get; set; }
    }

    [DataContract(Name = "GetMigrationArtifactUploadUrlResult", Namespace = "http://tempuri.org/")]
    public class GetMigrationArtifactUploadUrlResult
    {
        [DataMember(IsRequired = true)]
        public GetMigrationArtifactUploadUrlResultEnum Result { get; set; }

        [DataMember(IsRequired = false)]
        public string ObjectName { get; set; }

        [DataMember(IsRequired = false)]
        public string Method { get; set; }

        [DataMember(IsRequired = false)]
        public string Url { get; set; }

        [DataMember(IsRequired = false)]
        public List<UploadFormField> FormFields { get; set; }

        /// <summary>
        /// MaxContentLength and ExpiresUtc are value types, so when a reply omits them they read as
        /// 0 and DateTime.MinValue rather than null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public long MaxContentLength { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime ExpiresUtc { get; set; }
    }

    [DataContract(Name = "UploadFormField", Namespace = "http://tempuri.org/")]
    public class UploadFormField
    {
        [DataMember(IsRequired = false)]
        public string Name { get; set; }

        [DataMember(IsRequired = false)]
        public string Value { get; set; }
    }
}
