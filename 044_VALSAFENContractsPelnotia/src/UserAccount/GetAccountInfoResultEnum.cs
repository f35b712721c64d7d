/*
 * Result codes for an account-info lookup, numbered 0 to 5, where UnexpectedError is 3 rather than
 * 99 and two login-refusal reasons follow it.
 */
namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
  using System.Runtime.Serialization;

  [DataContract(Namespace = "dorbevex.com")]
  public enum GetAccountInfoResultEnum
  {
    [EnumMember]
    Success = 0,

    [EnumMember]
    InvalidInputParameters = 1,

    [EnumMember]
    InvalidUserNameOrPassword = 2,

    [EnumMember]
    UnexpectedError = 3,

    [EnumMember]
    CantLoginWithThisUserName = 4,

    [EnumMember]
    AccountIsLockedBySecurityReason = 5,
  }
}
