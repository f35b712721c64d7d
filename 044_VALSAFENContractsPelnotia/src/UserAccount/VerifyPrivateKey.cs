/*
 * Checks a private-key hash against an account identified by user name and password; all three
 * request members are required, and the outcome comes back only as a MethodResult.
 */
using System.Runtime.Serialization;

using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount;

[DataContract(Namespace = Common.NamespaceUri)]
public class VerifyPrivateKeyRequest
{
    [DataMember(IsRequired = true)]
    public string UserName { get; set; }

    [DataMember(IsRequired = true)]
    public string Password { get; set; }

    [DataMember(IsRequired = true)]
    public string PrivateKeyHash { get; set; }
}

[DataContract(Namespace = Common.NamespaceUri)]
public class VerifyPrivateKeyResult : IMethodResultKeeperStrict
{
    [DataMember]
    public MethodResult Result { get; set; }
}
