/*
 * Result codes for creating and sending a reset-password link.
 */
namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
  using System.Runtime.Serialization;

  [DataContract]
  public enum CreateAndSendResetPasswordLinkResultEnum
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
    AccountIsSsoBackupAccount = 5,

    /// <summary>
    /// Under the data-contract serializer members travel by name, so renaming one breaks clients;
    /// 99 stands apart from reasons 0 to 5.
    /// </summary>
    [EnumMember]
    UnexpectedError = 99
  }
}
