namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Starts at 1, so a zero value matches neither Trial nor Commercial.
  /// </summary>
  [DataContract]
  public enum UserAccountType
  {
    /// <summary>
    /// Trial (time/space limited)
    /// </summary>
    [EnumMember]
    Trial = 1,

    /// <summary>
    /// Commercial account (unlimited retention)
    /// </summary>
    [EnumMember]
    Commercial = 2
  }
}
