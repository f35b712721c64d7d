namespace DorbeVex.Api.Online
{
  using System.Runtime.InteropServices;
  /// <summary>
  /// Information about file version
  /// </summary>
  [Guid("571705f8-0509-11e0-B88E-001D60AF2322"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
  public interface IFileVersion
  {
    /// <summary>
    /// File version id
    /// </summary>
    int FileVersionID { get; set; }

    /// <summary>
    /// Version date
    /// </summary>
    System.DateTime VersionDate { get; set; }

    /// <summary>
    /// Size of version
    /// </summary>
    long Size { get; set; }
  }
}
