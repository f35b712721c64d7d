using System.Runtime.Serialization;

using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount;

/// <summary>
/// Representation of request for encryption key verification web method
/// </summary>
[DataContract(Namespace = Common.NamespaceUri)]
public class VerifyEncryptionKeyRequest
{
    /// <summary>
    /// Gets or sets the user name for the corresponding user account
    /// </summary>
    [DataMember(IsRequired = true)]
    public string UserName { get; set; }

    /// <summary>
    /// Gets or sets the password for the account
    /// </summary>
    [DataMember(IsRequired = true)]
    public string Password { get; set; }

    /// <summary>
    /// Gets or sets the hash of encryption key to verify against
    /// </summary>
    [DataMember(IsRequired = true)]
    public string EncryptionKeyHash { get; set; }

    /// <summary>
    /// Gets or sets the authentication token
    /// </summary>
    /// <remarks>If this token valid, then password validation will be skipped but not the username</remarks>
    [DataMember(IsRequired = false)]
    public string AuthenticationToken { get; set; }
}

/// <summary>
/// Represent the result of encryption key verification
/// </summary>
[DataContract(Namespace = Common.NamespaceUri)]
public class VerifyEncryptionKeyResult : IMethodResultKeeperStrict
{
    /// <summary>
    /// Reports the verification outcome only through MethodResult.
    /// </summary>
    [DataMember]
    public MethodResult Result { get; set; }
}
