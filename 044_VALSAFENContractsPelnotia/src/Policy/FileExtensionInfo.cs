/*
 * Pairs a file extension string with its FileExtensionGroup for a policy's list of included
 * extensions.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Policy
{
    [DataContract(Namespace = "datavault.example")]
    public class FileExtensionInfo
    {
        [DataMember]
        public string Extension { get; set; }
        [DataMember]
        public FileExtensionGroup Group{ get; set; }
    }
}
