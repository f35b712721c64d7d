namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Unknown is 0 and doubles as the default for an unset product.
  /// </summary>
  [DataContract]
  public enum Products
  {
    /// <summary>
    /// Zero is also the default value.
    /// </summary>
    [EnumMember]
    Unknown = 0,

    [EnumMember]
    WeltadexExchangeRecovery = 1,

    /// <summary>
    /// FendalioDiskImage and FendalioDiskImageV5 are separate values, 2 and 4.
    /// </summary>
    [EnumMember]
    FendalioDiskImage = 2,

    [EnumMember]
    Pulse = 3,

    /// <summary>
    /// Separate value, 4, distinct from FendalioDiskImage (2).
    /// </summary>
    [EnumMember]
    FendalioDiskImageV5 = 4,

    [EnumMember]
    SqlBackup = 5,

    [EnumMember]
    ExchangeBackup = 6,

    // Members the client uses that have no name above; the server's numbers for them
    // are not known, so they follow on.
    [EnumMember]
    OnlineBackup,
    [EnumMember]
    CloudBackup,
    [EnumMember]
    Drive,
    [EnumMember]
    SecurSync
  }
}
