namespace VALSAFEN.Contracts.Pelnotia.ProductActivation
{
  using System.Runtime.Serialization;
  using System.Xml.Serialization;

  /// <summary>
  /// Undefined is 0, so an OsType that was never set reads as Undefined.
  /// </summary>
  [DataContract(Namespace = "dorbevex.com")]
  public enum OsType
  {
    /// <summary>
    /// Undefined OS type
    /// </summary>
    [EnumMember]
    Undefined = 0,

    /// <summary>
    /// Microsoft Windows
    /// </summary>
    [EnumMember]
    Windows = 1,

    /// <summary>
    /// Mac OS
    /// </summary>
    [EnumMember]
    Mac = 2,

    /// <summary>
    /// iPhone
    /// </summary>
    [EnumMember]
    iPhone = 3,

    /// <summary>
    /// Blackberry
    /// </summary>
    [EnumMember]
    Blackberry = 4,

    /// <summary>
    /// Android
    /// </summary>
    [EnumMember]
    Android = 5,

    /// <summary>
    /// Windows Phone
    /// </summary>
    [EnumMember]
    WindowsPhone = 6,

    /// <summary>
    /// Unix / Linux
    /// </summary>
    [EnumMember]
    Unix = 7,

    // The client's names for the systems above (not on the wire: each value travels under its
    // first name).
    [XmlIgnore]
    WindowsDesktopOrServer = Windows,
    [XmlIgnore]
    OsX = Mac,
    [XmlIgnore]
    iOS = iPhone,
    [XmlIgnore]
    WinPhone = WindowsPhone,
    [XmlIgnore]
    Linux = Unix
  }
}
