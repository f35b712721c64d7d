/*
 * Result codes for an admin fetching an account's password; values 0 to 4 and 99 match
 * CreateAndSendResetPasswordLinkResultEnum, which also has a member 5.
 */
namespace VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService
{
  using System.Runtime.Serialization;

  [DataContract]
  public enum GetAccountPasswordAsAdminResultEnum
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
    AccountIsNotFound = 4,

    [EnumMember]
    UnexpectedError = 99
  }
}
