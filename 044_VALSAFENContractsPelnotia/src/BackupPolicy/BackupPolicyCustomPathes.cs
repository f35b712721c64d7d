/*
 * Four string lists of folders and files to include in or exclude from a path set. It serves both
 * the scanner's and the backup set's custom paths, and an absent list deserializes as null, not
 * empty.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.BackupPolicy
{
    [DataContract(Namespace = "dorbevex.com")]
    public class BackupPolicyCustomPathes
    {
        [DataMember]
        public List<string> IncludeFolders { get; set; }

        [DataMember]
        public List<string> IncludeFiles { get; set; }

        [DataMember]
        public List<string> ExcludeFolders { get; set; }

        [DataMember]
        public List<string> ExcludeFiles { get; set; }
    }
}
