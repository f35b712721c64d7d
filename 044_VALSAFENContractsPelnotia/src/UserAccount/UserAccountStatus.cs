namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Active is 0, so a default UserAccountStatus reads as Active.
  /// </summary>
  [DataContract]
  public enum UserAccountStatus
  {
    /// <summary>
    /// The user account is active
    /// </summary>
    [EnumMember]
    Active = 0,

    /// <summary>
    /// The user account is cancelled
    /// </summary>
    [EnumMember]
    Cancelled = 1,

    /// <summary>
    /// The user account is expired
    /// </summary>
    [EnumMember]
    Expired = 2,

    /// <summary>
    /// The user account is inactive
    /// </summary>
    [EnumMember]
    Inactive = 3,

    /// <summary>
    /// The user account is locked
    /// </summary>
    [EnumMember]
    Locked = 4,

    /// <summary>
    /// The user account is suspended
    /// </summary>
    [EnumMember]
    Suspended = 5,

    /// <summary>
    /// The linked entity's state is not known yet (the server's number for it is not known; 6 is
    /// the next free one)
    /// </summary>
    [EnumMember]
    Pending = 6,

    // 039 LoginViewModel's name for Expired (not on the wire).
    [System.Xml.Serialization.XmlIgnore]
    AccountExpired = Expired
  }
}
