/*
 * Wire contracts for assigning a policy to an entity: the request carries credentials, policy and
 * entity IDs and a system name, each required on deserialization, and the result reports the
 * outcome only through MethodResult.
 */
using System.Runtime.Serialization;

using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount;

[DataContract(Namespace = Common.NamespaceUri)]
public class AssignPolicyRequest
{
    [DataMember(IsRequired = true)]
    public string Username { get; set; }

    [DataMember(IsRequired = true)]
    public string Password { get; set; }

    [DataMember(IsRequired = true)]
    public int PolicyId { get; set; }

    [DataMember(IsRequired = true)]
    public int EntityId { get; set; }

    [DataMember(IsRequired = true)]
    public string SystemName { get; set; }
}

[DataContract(Namespace = Common.NamespaceUri)]
public class AssignPolicyResult : IMethodResultKeeperStrict
{
    [DataMember]
    public MethodResult Result { get; set; }
}
