using System.Runtime.Serialization;

using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount;

/// <summary>
/// The user name, password and new security type must all be present for the message to
/// deserialize.
/// </summary>
[DataContract(Namespace = Common.NamespaceUri)]
public class ChangeAccountSecurityTypeRequest
{
    [DataMember(IsRequired = true)]
    public string UserName { get; set; }

    [DataMember(IsRequired = true)]
    public string Password { get; set; }

    /// <summary>
    /// Required like the credentials; PrivateKeyHash and SealedEscrow below are optional.
    /// </summary>
    [DataMember(IsRequired = true)]
    public AccountSecurityType AccountSecurityType { get; set; }

    // Hash used only in case of UltraSafe account type.
    [DataMember(IsRequired = false)]
    public string PrivateKeyHash { get; set; }

    // The sealed escrow envelope (Base64) of an UltraSafePrime account; the server hands it back
    // as the account's key.
    [DataMember(IsRequired = false)]
    public string SealedEscrow { get; set; }
}

/// <summary>
/// Reports only a MethodResult and no data.
/// </summary>
[DataContract(Namespace = Common.NamespaceUri)]
public class ChangeAccountSecurityTypeResult : IMethodResultKeeperStrict
{
    [DataMember]
    public MethodResult Result { get; set; }
}
