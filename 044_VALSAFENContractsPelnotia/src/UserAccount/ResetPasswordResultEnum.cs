/*
 * Result codes for a password reset; 0 to 4 name specific outcomes, and UnexpectedError sits apart
 * at 99.
 */
namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
  using System.Runtime.Serialization;

  [DataContract]
  public enum ResetPasswordResultEnum
  {
    [EnumMember]
    Success = 0,

    [EnumMember]
    InvalidInputParameters = 1,

    [EnumMember]
    AccountIsUltrasafe = 2,

    [EnumMember]
    AccountIsCanceledOrExpired = 3,

    [EnumMember]
    InvalidActivationCode = 4,

    [EnumMember]
    UnexpectedError = 99
  }
}
