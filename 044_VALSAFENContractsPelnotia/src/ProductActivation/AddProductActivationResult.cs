namespace VALSAFEN.Contracts.Pelnotia.ProductActivation
{
  using System.Runtime.Serialization;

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
