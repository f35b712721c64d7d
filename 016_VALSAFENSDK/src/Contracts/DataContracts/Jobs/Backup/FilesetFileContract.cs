/*
 * Wraps one file path for a fileset's include list.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup
{
    [DataContract]
    public class FilesetFileContract
    {
        [DataMember] public string FilePath { get; set; }
    }
}
