/*
 * Wraps one path that a fileset's exclude list leaves out.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup
{
    [DataContract]
    public class FilesetExcludeItemContract
    {
        [DataMember] public string ExcludePath { get; set; }
    }
}
