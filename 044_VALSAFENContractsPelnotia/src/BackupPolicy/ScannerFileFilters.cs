/*
 * Scanner filter set: a mode plus include and exclude patterns for files and folders. Each pattern
 * is held as one string rather than a list, unlike the lists in BackupPolicyCustomPathes.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.BackupPolicy
{
    [DataContract]
    public class ScannerFileFilters
    {
        [DataMember]
        public ScannerFileFiltersMode Mode { get; set; }

        [DataMember]
        public string IncludeFiles { get; set; }

        [DataMember]
        public string IncludeFolders { get; set; }

        [DataMember]
        public string ExcludeFiles { get; set; }

        [DataMember]
        public string ExcludeFolders { get; set; }
    }
}
