/*
 * Data contract that wraps one path to exclude from a fileset.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class FilesetExcludeItemContract
    {
        [DataMember]
        public string ExcludePath { get; set; }
    }
}
