/*
 * Describes a backup policy: its schedules, the platforms and folder counts it covers, the rules
 * for including and excluding files and folders, and throttling. The ComponentModel attributes
 * only rename or hide properties in a property grid, and serialization ignores them.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Policy
{
    [DataContract(Namespace = "datavault.example")]
    public class PolicyInfo
    {
        [DataMember]
        public string PolicyId{ get; set; }
        [BrowsableAttribute(false), DataMember]
        public string PolicyName{ get; set; }
        [DataMember, DisplayName("Schedule")]
        public BackupScheduleSettingsInfo[] BackupScheduleSettings{ get; set; }
        [DataMember, DisplayName("Available For MacOS")]
        public bool AvailableForMac { get; set; }
        [DataMember]
        public bool AvailableForWindows{ get; set; }
        [DataMember]
        public int WindowsFolders{ get; set; }
        [DataMember, DisplayName("MacOS Folders")]
        public int MacOsFolders{ get; set; }
        [DataMember]
        public int? RemoveDeletedFilesAfterDays { get; set; }
        [DataMember]
        public string[] IncludedCustomFolders { get; set; }
        [DataMember]
        public FileExtensionInfo[] IncludedFileExtensions { get; set; }
        [DataMember]
        public long? ExcludedFilesLargeThanMb { get; set; }
        [DataMember]
        public string[] ExcludedFileExtensions { get; set; }
        [DataMember]
        public string[] ExcludedFoldersMasks { get; set; }
        [DataMember]
        public NetworkSpeed Throttling { get; set; }

        /// <summary>
        /// PolicyName is hidden from the grid, so lists that display objects through ToString show
        /// the policy by its name. Returns null when PolicyName is unset.
        /// </summary>
        public override string ToString()
        {
            return this.PolicyName;
        }
    }
}
