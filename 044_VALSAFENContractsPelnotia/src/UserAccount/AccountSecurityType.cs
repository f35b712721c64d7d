namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
  using System.Runtime.Serialization;
  using System.Xml.Serialization;

  /// <summary>
  /// Undefined is 0, so an unset security type is Undefined instead of Regular.
  /// </summary>
  [DataContract(Namespace = "dorbevex.com")]
  public enum AccountSecurityType
  {
    /// <summary>
    /// Default value when no security type was set.
    /// </summary>
    [EnumMember]
    Undefined = 0,

    [EnumMember]
    Regular = 1,

    /// <summary>
    /// UltraSafe accounts are refused by the reset-password and admin password flows, which have
    /// their own result codes for them.
    /// </summary>
    [EnumMember]
    UltraSafe = 2,

    [EnumMember]
    UltraSafeMax = 3,

    [EnumMember]
    UltraSafePrime = 4,

    // The client's spelling of the two above (not on the wire).
    [XmlIgnore]
    Ultrasafe = UltraSafe,
    [XmlIgnore]
    UltrasafeMax = UltraSafeMax
  }
}
