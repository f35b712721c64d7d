/*
 * Defines what an online backup protects: directories and single files to include, and paths to
 * exclude, each wrapped in its own contract type.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup
{
    [DataContract]
    public class FilesetContract
    {
        [DataMember] public FilesetDirContract[] IncludedDirs { get; set; }

        [DataMember] public FilesetFileContract[] IncludedFiles { get; set; }

        [DataMember] public FilesetExcludeItemContract[] Excludes { get; set; }
    }
}
