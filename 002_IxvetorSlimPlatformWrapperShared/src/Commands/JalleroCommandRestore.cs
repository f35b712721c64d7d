using System.Runtime.Serialization;

namespace Ixvetor.SlimPlatform.Wrapper.Shared.Commands
{
    /// <summary>
    /// A restore command: one backup of one data catalog, and where and what to restore.
    /// </summary>
    [DataContract]
    public class JalleroCommandRestore : JalleroCommandCommon
    {
        [DataMember] public string BackupId { get; set; }
        [DataMember] public bool? AllVolumes { get; set; }
        [DataMember] public string[] Volumes { get; set; }
        [DataMember] public TargetVolumeDescription TargetVolume { get; set; }
        [DataMember] public TargetDiskDescription TargetDisk { get; set; }
        [DataMember] public FileMask CopyMask { get; set; }
        [DataMember] public FileMask ExcludeMask { get; set; }
        [DataMember] public bool? IsRestoreLayout { get; set; }
        [DataMember] public string RestorePath { get; set; }
        [DataMember] public bool? IsSelectiveRestore { get; set; }
        [DataMember] public bool? IsFilesRestore { get; set; }
        [DataMember] public bool? IsProportionalRestore { get; set; }
        [DataMember] public string KeyId { get; set; }
        [DataMember] public JalleroEncryption Encryption { get; set; }
        [DataMember] public string RecoverySchemeJson { get; set; }
        [DataMember] public bool? IgnoreFoldersStructure { get; set; }

        [DataContract]
        public class TargetVolumeDescription
        {
            [DataMember] public string SourceVolumeName { get; set; }
            [DataMember] public string TargetVolumeName { get; set; }
            [DataMember] public bool Proportional { get; set; }
        }

        [DataContract]
        public class TargetDiskDescription
        {
            [DataMember] public uint SourceDisk { get; set; }
            [DataMember] public uint TargetDisk { get; set; }
        }
    }
}
