namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
  using System.Runtime.Serialization;

  /// <summary>
  /// TimeLimited is 0 and is the default for an unset value.
  /// </summary>
  [DataContract]
  public enum TrialType
  {
    /// <summary>
    /// Time limited trial (History retention window differs between Trial and Commercial accounts
    /// </summary>
    [EnumMember]
    TimeLimited = 0,

    /// <summary>
    /// Restricted to the amount of storage
    /// </summary>
    [EnumMember]
    SpaceLimited = 1
  }
}
