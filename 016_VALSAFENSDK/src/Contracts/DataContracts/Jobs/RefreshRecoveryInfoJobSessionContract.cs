/*
 * A job session whose only extra field is a 64-bit count of refreshed items.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    public class RefreshRecoveryInfoJobSessionContract : JobSessionContract
    {
        [DataMember] public long RefreshedCount { get; set; }
    }
}
