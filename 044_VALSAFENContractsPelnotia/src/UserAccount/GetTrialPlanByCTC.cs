/*
 * Looks up a trial plan size by CTC; both the CTC and the returned TrialPlanSizeInMB are required
 * on the wire.
 */
using System.Runtime.Serialization;

using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount;

[DataContract(Namespace = Common.NamespaceUri)]
public class GetTrialPlanByCTCRequest
{
    [DataMember(IsRequired = true)]
    public string CTC { get; set; }
}

[DataContract(Namespace = Common.NamespaceUri)]
public class GetTrialPlanByCTCResult
{
    [DataMember(IsRequired = true)]
    public long TrialPlanSizeInMB { get; set; }
}
