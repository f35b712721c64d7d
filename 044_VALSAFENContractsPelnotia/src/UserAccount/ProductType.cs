namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Consumer is 0, so an unset value reads as Consumer.
  /// </summary>
  [DataContract]
  public enum ProductType
  {
    /// <summary>
    /// Consumer product
    /// </summary>
    [EnumMember]
    Consumer = 0,

    /// <summary>
    /// Business product
    /// </summary>
    [EnumMember]
    Business = 1,

    /// <summary>
    /// Small office product
    /// </summary>
    [EnumMember]
    Soho = 2,

    /// <summary>
    /// PC monitoring only (057 BusinessBuild's caption)
    /// </summary>
    [EnumMember]
    PcMonitor = 3,

    /// <summary>
    /// Server monitoring only
    /// </summary>
    [EnumMember]
    ServerMonitor = 4
  }
}
