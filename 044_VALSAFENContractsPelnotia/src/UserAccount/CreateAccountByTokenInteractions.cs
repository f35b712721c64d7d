/*
 * Contracts for creating an account from a token: the request names the new user's credentials,
 * email, domain user name, entity, size in MB, full name and EndGuard license flag, and every one
 * is marked required.
 */
using System.Runtime.Serialization;

using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount;

[DataContract(Namespace = Common.NamespaceUri)]
public class CreateAccountByTokenRequest
{
    [DataMember(IsRequired = true)]
    public string Username { get; set; }

    [DataMember(IsRequired = true)]
    public string Password { get; set; }

    [DataMember(IsRequired = true)]
    public string Email { get; set; }

    [DataMember(IsRequired = true)]
    public string DomainUserName { get; set; }

    [DataMember(IsRequired = true)]
    public string Token { get; set; }

    [DataMember(IsRequired = true)]
    public int EntityId { get; set; }

    [DataMember(IsRequired = true)]
    public long AccountSizeInMB { get; set; }

    [DataMember(IsRequired = true)]
    public string FullName { get; set; }

    [DataMember(IsRequired = true)]
    public bool EndGuardLicense { get; set; }
}

/// <summary>
/// Carries only a MethodResult and has no DataContract attribute, so its public properties are
/// serialized by default.
/// </summary>
public class CreateAccountByTokenResult : IMethodResultKeeperStrict
{
    public MethodResult Result { get; set; }
}
