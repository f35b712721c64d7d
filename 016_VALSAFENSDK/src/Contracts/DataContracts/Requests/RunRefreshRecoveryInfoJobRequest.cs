/*
 * Derives from RunJobRequest without adding any members.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class RunRefreshRecoveryInfoJobRequest : RunJobRequest
    {
    }
}
