/*
 * Holds one job session typed as the abstract base, so its concrete subtype is resolved through
 * known types.
 */
using System.Runtime.Serialization;

using VALSAFEN.SDK.Contracts.DataContracts.Jobs;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class GetJobSessionResponse
    {
        [DataMember] public JobSessionContract JobSession { get; set; }
    }
}
