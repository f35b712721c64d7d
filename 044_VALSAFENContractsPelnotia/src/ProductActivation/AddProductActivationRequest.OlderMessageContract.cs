namespace VALSAFEN.Contracts.Pelnotia.ProductActivation
{
  using System.Runtime.Serialization;
  using System.ServiceModel;

  #region AddProductActivationRequest

  /// <summary>
  /// Wrapped message body named AddProductActivation; the member Order values fix element order on
  /// the wire, so renumbering or renaming a member breaks existing clients.
  /// </summary>
  [MessageContract(IsWrapped = true, WrapperName = "AddProductActivation", WrapperNamespace = "dorbevex.com")]
  [DataContract(Namespace = "dorbevex.com")]
  public class AddProductActivationRequest
  {
    /// <summary>
    /// Pelnotia user name. Required.
    /// </summary>
    [MessageBodyMember(Order = 1, Name = "userName")]
    [DataMember(Name = "userName")]
    public string UserName { get; set; }

    /// <summary>
    /// Pelnotia password. Required.
    /// </summary>
    [MessageBodyMember(Order = 2, Name = "password")]
    [DataMember(Name = "password")]
    public string Password { get; set; }

    /// <summary>
    /// Product serial number. Required.
    /// </summary>
    [MessageBodyMember(Order = 3, Name = "serialNumber")]
    [DataMember(Name = "serialNumber")]
    public string SerialNumber { get; set; }

    /// <summary>
    /// OS type. Required.
    /// </summary>
    [MessageBodyMember(Order = 4, Name = "osType")]
    [DataMember(Name = "osType")]
    public OsType OsType { get; set; }

    /// <summary>
    /// OS bits. Required.
    /// </summary>
    [MessageBodyMember(Order = 5, Name = "osBits")]
    [DataMember(Name = "osBits")]
    public OsBits OsBits { get; set; }

    /// <summary>
    /// OS version. Required.
    /// </summary>
    [MessageBodyMember(Order = 6, Name = "osVersion")]
    [DataMember(Name = "osVersion")]
    public string OsVersion { get; set; }

    /// <summary>
    /// Product version. Required.
    /// </summary>
    [MessageBodyMember(Order = 7, Name = "productVersion")]
    [DataMember(Name = "productVersion")]
    public string ProductVersion { get; set; }

    /// <summary>
    /// Product build number. Required.
    /// </summary>
    [MessageBodyMember(Order = 8, Name = "productBuildNumber")]
    [DataMember(Name = "productBuildNumber")]
    public long ProductBuildNumber { get; set; }

    /// <summary>
    /// Registration ID. Required.
    /// </summary>
    [MessageBodyMember(Order = 9, Name = "productRegistrationID")]
    [DataMember(Name = "productRegistrationID")]
    public string RegistrationID { get; set; }
  }

  #endregion

  #region AddProductActivationResult ( enum )

  /// <summary>
  /// Returned directly by AddProductActivation. Values are serialized by name, so renaming a member
  /// breaks callers even if its number stays the same.
  /// </summary>
  [DataContract(Namespace = "dorbevex.com")]
  public enum AddProductActivationResult
  {
    /// <summary>
    /// Zero is also the default value, so an unset result reads as Success.
    /// </summary>
    [EnumMember] Success         = 0,
    [EnumMember] InvalidSoapCredentials = 1,
    [EnumMember] UnexpectedError        = 2
  }

  #endregion
}
