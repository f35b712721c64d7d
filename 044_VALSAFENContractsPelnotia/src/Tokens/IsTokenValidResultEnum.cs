/*
 * Result codes for a token-validity check; UnexpectedError sits apart at 99, leaving a gap after
 * 1.
 */
namespace VALSAFEN.Contracts.Pelnotia.Tokens
{
  using System.Runtime.Serialization;

  [DataContract]
  public enum IsTokenValidResultEnum
  {
    [EnumMember]
    Success = 0,

    [EnumMember]
    InvalidInputParameters = 1,

    [EnumMember]
    UnexpectedError = 99
  }
}
