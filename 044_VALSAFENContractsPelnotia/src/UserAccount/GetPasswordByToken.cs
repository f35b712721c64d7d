/*
 * Exchanges a user name, token and entity ID for the account password, returned encrypted
 * alongside a MethodResult.
 */
using System.Runtime.Serialization;

using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount;

[DataContract(Namespace = Common.NamespaceUri)]
public class GetPasswordByTokenRequest
{
    [DataMember(IsRequired = true)]
    public string Username { get; set; }

    [DataMember(IsRequired = true)]
    public string Token { get; set; }

    [DataMember(IsRequired = true)]
    public int EntityId { get; set; }
}

[DataContract(Namespace = Common.NamespaceUri)]
public class GetPasswordByTokenResult : IMethodResultKeeperStrict
{
    [DataMember]
    public MethodResult Result { get; set; }

    /// <summary>
    /// Holds the password as encrypted text; nothing in this contract decrypts it.
    /// </summary>
    [DataMember]
    public string EncryptedPassword { get; set; }
}
