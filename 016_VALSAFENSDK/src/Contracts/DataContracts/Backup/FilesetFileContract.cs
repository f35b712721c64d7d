/*
 * Data contract that wraps one file path as a fileset element.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class FilesetFileContract
    {
        [DataMember]
        public string FilePath { get; set; }
    }
}
