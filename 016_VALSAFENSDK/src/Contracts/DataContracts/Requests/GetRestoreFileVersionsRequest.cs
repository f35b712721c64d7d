/*
 * Authorized request for the stored versions of one file, named by the required File member.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class GetRestoreFileVersionsRequest : AuthorizedRequest
    {
        [DataMember(IsRequired = true)]
        public string File { get; set; }
    }
}
