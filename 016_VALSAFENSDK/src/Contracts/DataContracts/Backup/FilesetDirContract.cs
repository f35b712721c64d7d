/*
 * Data contract that wraps one directory path as a fileset element.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class FilesetDirContract
    {
        [DataMember]
        public string DirectoryPath { get; set; }
    }
}
