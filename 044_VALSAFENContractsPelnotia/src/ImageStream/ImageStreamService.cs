/*
 * Models a user's image stream backup configuration and the calls that read and replace it.
 * ImageStreamSettings groups a list of ImageStreamFolder entries with email report and run-as
 * options. GetImageStreamSettingsRequest and SetImageStreamSettingsRequest identify the user by
 * name, encrypted password and system name, and the set request also carries the new settings.
 * Both results return an ImageStreamSettings together with a MethodResult.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Shedule;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.ImageStream
{
    [DataContract(Namespace = "datavault.example")]
    public class ImageStreamFolder
    {
        [DataMember]
        public int ImageStreamFolderId { get; set; }

        /// <summary>
        /// Folder backup schedule settings. 
        /// </summary>
        [DataMember]
        public BackupSchedule BackupSchedule { get; set; }

        [DataMember]
        public string FolderFriendlyName { get; set; }

        [DataMember]
        public string FolderPath { get; set; }

        /// <summary>
        /// Recomputed from FolderPath on every read, so it always follows the current path. It has
        /// no DataMember, so it is not written to the wire and each side derives it locally.
        /// </summary>
        public string PathHashId => MD5HashHelper.ComputeMD5(FolderPath);

        [DataMember]
        public string FolderPathDomainUser { get; set; }

        [DataMember]
        public string FolderPathPassword { get; set; }

        /// <summary>
        /// When an optional element is absent, DataContractSerializer leaves the property at its
        /// type default, which is null here, because it builds the object without running
        /// constructors or property initializers.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string FolderPathUncMappedPart { get; set; }
        [DataMember(IsRequired = false)]
        public string FolderPathUncMappedPartAlias { get; set; }

        [DataMember]
        public int RetentionPolicyTypeId { get; set; }

        [DataMember]
        public int TimeLimitedBackupDays { get; set; }

        /// <summary>
        /// Nullable, so a missing or nil value stays null and is kept distinct from 0.
        /// </summary>
        [DataMember]
        public int? SkipFilesModifiedDays { get; set; }

        [DataMember(IsRequired = false)]
        public int? CloudDeleteOlderThanDays { get; set; }

        [DataMember(IsRequired = false)]
        public bool CloudForWholeHierarchy { get; set; }

        [DataMember]
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Unlike the plain bool members, an absent element yields null rather than false, so a
        /// reader can tell unset apart from false.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool? DeleteFileVersions { get; set; }

        /// <summary>
        /// An absent element deserializes to false. An initializer of true here would not change
        /// that, because DataContractSerializer skips initializers.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool UseBackupDate { get; set; }
    }

    [DataContract(Namespace = "datavault.example")]
    public class ImageStreamSettings
    {
        [DataMember]
        public int ImageStreamSettingsId { get; set; }

        /// <summary>
        /// Null after deserialization when the element is missing or nil, so check it before
        /// iterating.
        /// </summary>
        [DataMember]
        public List<ImageStreamFolder> ImageStreamFolders { get; set; }

        [DataMember]
        public bool SendEmailReport { get; set; }

        [DataMember]
        public string SendEmailReportTo { get; set; }

        [DataMember]
        public bool RunAsEnabled { get; set; }

        [DataMember]
        public string RunAsUsername { get; set; }

        [DataMember]
        public string RunAsPassword { get; set; }
    }

    [DataContract(Namespace = "datavault.example")]
    public class GetImageStreamSettingsRequest
    {
        [DataMember(IsRequired = true)]
        public string Username { get; set; }

        /// <summary>
        /// This property holds an user encrypted password (AuthenticationTocken).
        /// </summary>
        [DataMember(IsRequired = true)]
        public string PasswordEnc { get; set; }

        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        [DataMember(IsRequired = false)]
        public string ApplicationUserToken { get; set; }
    }

    [DataContract(Namespace = "datavault.example")]
    public class SetImageStreamSettingsRequest
    {
        [DataMember(IsRequired = true)]
        public string Username { get; set; }

        /// <summary>
        /// This property holds an user encrypted password (AuthenticationTocken).
        /// </summary>
        [DataMember(IsRequired = true)]
        public string PasswordEnc { get; set; }

        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        [DataMember]
        public ImageStreamSettings ImageStreamSettings { get; set; }

    }

    [DataContract(Namespace = "datavault.example")]
    public class GetImageStreamSettingsResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public ImageStreamSettings ImageStreamSettings { get; set; }
        [DataMember]
        public MethodResult Result { get; set; }
    }

    [DataContract(Namespace = "datavault.example")]
    public class SetImageStreamSettingsResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public ImageStreamSettings ImageStreamSettings { get; set; }
        [DataMember]
        public MethodResult Result { get; set; }
    }
}
