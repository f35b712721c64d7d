/*
 * Job request with no members of its own, marking a refresh of recovery info.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    public class RefreshRecoveryInfoJobContract : JobContract
    {
    }
}
