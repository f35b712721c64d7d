/*
 * Response that lists the stored versions of a file as FileVersionContract entries.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Recovery;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class GetRestoreFileVersionsResponse
    {
        [DataMember]
        public FileVersionContract[] Versions { get; set; }
    }
}
