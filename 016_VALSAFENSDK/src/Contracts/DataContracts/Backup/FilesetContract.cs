/*
 * Fileset data contract made of three arrays: included directories, included files and exclusions,
 * where each element wraps one path string.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class FilesetContract
    {
        [DataMember]
        public FilesetDirContract[] IncludedDirs { get; set; }

        [DataMember]
        public FilesetFileContract[] IncludedFiles { get; set; }

        [DataMember]
        public FilesetExcludeItemContract[] Excludes { get; set; }
    }
}
