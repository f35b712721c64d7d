/*
 * Asks for recovery items with a filter, a path and a LoadVersions flag; all three are optional,
 * so a bare request carries only the identity.
 */
using System.Runtime.Serialization;

using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class GetRecoveryItemsRequest : AuthorizedRequest
    {
        [DataMember] public RecoveryFilterContract Filter { get; set; }

        [DataMember] public string Path { get; set; }

        [DataMember] public bool LoadVersions { get; set; }
    }
}
