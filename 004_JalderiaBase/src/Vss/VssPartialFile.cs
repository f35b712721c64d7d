using System;


namespace Jalderia.Base.Vss
{
  /// <summary>
  /// Store information regarding a Partial File as written
  /// in the Win32 VSS_PARTIAL_FILE_DESCRIPTION structure.
  /// </summary>
  [Serializable]
  public class VssPartialFile
  {
    /// <summary>
    /// file name of partial file
    /// </summary>
    public String FileName;
    /// <summary>
    /// metadata information for restoring the file
    /// </summary>
    public String Metadata;
    /// <summary>
    /// path as it appears in the msdelrangelist.txt file
    /// </summary>
    public String Path;
    /// <summary>
    /// deleted range in the file: Start|End|Checksum
    /// </summary>
    public String Range;
  }
}
