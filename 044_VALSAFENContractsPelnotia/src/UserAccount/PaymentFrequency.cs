/*
 * Monthly is 12 and Annual is 1, so the default zero matches neither member.
 */
namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
  using System.Runtime.Serialization;

  [DataContract]
  public enum PaymentFrequency
  {
    [EnumMember]
    Monthly = 12,

    [EnumMember]
    Annual = 1,
  }
}
