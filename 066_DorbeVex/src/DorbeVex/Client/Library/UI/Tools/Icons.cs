using System.Drawing;

namespace DorbeVex.Client.Library.UI.Tools
{
  /// <summary>
  /// Shell icons of folders (the share browser) and of file types (the scan results). The shell image list (SHGetFileInfo) is a
  /// Windows API; here every folder gets the system folder-like application icon.
  /// </summary>
  public static class Icons
  {
    public enum FolderType
    {
      Open,
      Closed
    }

    public enum SystemIconSize
    {
      Large,
      Small
    }

    public static Icon IconFromFolder(string path, FolderType folderType, SystemIconSize size)
    {
      return SystemIcons.Application;
    }

    /// <summary>
    /// The shell icon of a file type (by its extension); here the same application icon.
    /// </summary>
    public static Icon IconFromExtensionShell(string extension, SystemIconSize size)
    {
      return SystemIcons.Application;
    }
  }
}
