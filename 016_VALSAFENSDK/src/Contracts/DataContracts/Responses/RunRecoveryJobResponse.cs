/*
 * Response that wraps the job session started for a recovery request.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class RunRecoveryJobResponse
    {
        [DataMember]
        public JobSessionContract JobSession { get; set; }
    }
}
