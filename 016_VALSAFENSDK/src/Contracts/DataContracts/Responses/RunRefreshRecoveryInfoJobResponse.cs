/*
 * Response that wraps the session for a recovery info refresh; JobSession is required in the
 * payload.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class RunRefreshRecoveryInfoJobResponse
    {
        [DataMember(IsRequired = true)]
        public RefreshRecoveryInfoJobSessionContract JobSession { get; set; }
    }
}
