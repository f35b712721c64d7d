/*
 * Contracts for signing up a paid account: the request joins identity, optional referral and
 * contact details, a payment plan ID and card details, and the result returns a numeric result
 * with a string code and message.
 */
using System;
using System.Runtime.Serialization;

using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount;

[DataContract(Namespace = Common.NamespaceUri)]
public class CreateAccountRequest
{
    [DataMember(IsRequired = false)]
    public string FullName { get; set; }

    [DataMember(IsRequired = true)]
    public string Username { get; set; }

    [DataMember(IsRequired = true)]
    public string Password { get; set; }

    [DataMember(IsRequired = true)]
    public string Email { get; set; }

    [DataMember(IsRequired = false)]
    public bool IsUltraSafe { get; set; }

    /// <summary>
    /// Obsolete and optional, like Answer below: the compiler warns on use, but the member still
    /// deserializes when a client sends it.
    /// </summary>
    [Obsolete]
    [DataMember(IsRequired = false)]
    public string SecretQuestion { get; set; }

    [Obsolete]
    [DataMember(IsRequired = false)]
    public string Answer { get; set; }

    [DataMember(IsRequired = false)]
    public string ReferralCode { get; set; }

    [DataMember(IsRequired = false)]
    public string PhoneNumber { get; set; }

    [DataMember(IsRequired = false)]
    public string ReferrerId { get; set; }

    /// <summary>
    /// The card fields below are required together with the plan ID, so a request missing any of
    /// them fails deserialization.
    /// </summary>
    [DataMember(IsRequired = true)]
    public int PaymentPlanId { get; set; }

    [DataMember(IsRequired = true)]
    public string NameOnCard { get; set; }

    [DataMember(IsRequired = true)]
    public string CreditCardType { get; set; }

    [DataMember(IsRequired = true)]
    public string CreditCardNumber { get; set; }

    [DataMember(IsRequired = true)]
    public string CVV { get; set; }

    [DataMember(IsRequired = true)]
    public int ExpirationMonth { get; set; }

    [DataMember(IsRequired = true)]
    public int ExpirationYear { get; set; }
}

[DataContract(Namespace = Common.NamespaceUri)]
public class CreateAccountResult
{
    /// <summary>
    /// Plain int rather than an enum, so callers compare raw values.
    /// </summary>
    [DataMember]
    public int Result { get; set; }

    [DataMember]
    public string Code { get; set; }

    [DataMember]
    public string Message { get; set; }
}
