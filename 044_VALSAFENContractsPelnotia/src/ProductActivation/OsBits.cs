namespace VALSAFEN.Contracts.Pelnotia.ProductActivation
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Values equal the bit width, so Undefined takes 65 instead of 0; a default-initialized OsBits
  /// of 0 matches no named member.
  /// </summary>
  [DataContract(Namespace = "dorbevex.com")]
  public enum OsBits
  {
    /// <summary>
    /// 32 bits version
    /// </summary>
    [EnumMember]
    x32 = 32,

    /// <summary>
    /// 64 bits version
    /// </summary>
    [EnumMember]
    x64 = 64,

    /// <summary>
    /// Undefined OsBits
    /// </summary>
    [EnumMember]
    Undefined = 65,
  }
}
