namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
  using System.Runtime.Serialization;

  /// <summary>
  /// EVSATO is 0, so an unset storage type reads as the Pelnotia cloud.
  /// </summary>
  [DataContract(Namespace = "dorbevex.com")]
  public enum StorageType
  {
    /// <summary>
    /// Pelnotia cloud
    /// </summary>
    [EnumMember]
    EVSATO = 0,

    /// <summary>
    /// Google cloud
    /// </summary>
    [EnumMember]
    GCP = 1,

    [EnumMember]
    AWS = 2,

    [EnumMember]
    Wasabi = 3
  }
}
