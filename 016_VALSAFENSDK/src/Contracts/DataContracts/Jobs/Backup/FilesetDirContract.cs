/*
 * Wraps one directory path for a fileset's include list.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup
{
    [DataContract]
    public class FilesetDirContract
    {
        [DataMember] public string DirectoryPath { get; set; }
    }
}
