/*
 * Partner-specific result codes for a backup-account password request, numbered 0 to 4 with no
 * separate unexpected-error member, so CustomError is 4.
 */
namespace VALSAFEN.Contracts.Pelnotia.WebAPI.PartnerSpecific.Weltadex
{
  using System.Runtime.Serialization;

  [DataContract]
  public enum BackupAccountPasswordResultCode
  {
    [EnumMember]
    Success = 0,

    [EnumMember]
    InvalidApplicationUserNameOrPassword = 1,

    [EnumMember]
    InvalidBackupAccountUserName = 2,

    [EnumMember]
    BackupAccountUserIsUltrasafe = 3,

    [EnumMember]
    CustomError = 4
  }
}
