/*
 * Data contract that carries the list of file extension strings for one filter.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class FilterExtensionContract
    {
        [DataMember]
        public string[] FilterFileExtensions { get; set; }
    }
}
