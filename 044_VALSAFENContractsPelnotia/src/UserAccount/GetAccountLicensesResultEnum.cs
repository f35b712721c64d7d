namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
  using System.Runtime.Serialization;

  /// <summary>
  /// UnexpectedError is 3 here, unlike the enums that use 99.
  /// </summary>
  [DataContract]
  public enum GetAccountLicensesResultEnum
  {
    /// <summary>
    /// Zero is also the default value.
    /// </summary>
    [EnumMember]
    Success = 0,

    [EnumMember]
    InvalidInputParameters = 1,

    [EnumMember]
    InvalidUserNameOrPassword = 2,

    [EnumMember]
    UnexpectedError = 3,

    // The client's names for members above (not on the wire).
    [System.Xml.Serialization.XmlIgnore] WrongCredentials = InvalidUserNameOrPassword
  }
}
