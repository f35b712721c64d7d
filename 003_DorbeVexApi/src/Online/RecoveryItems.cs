namespace DorbeVex.Api.Online.Recover
{
  using System;
  using System.Runtime.InteropServices;

  [ComVisible(true), Guid("571705f5-0509-11e0-b88e-001d60af2322"), ClassInterface(ClassInterfaceType.None)]
  public class OnlineRecoveryProperties : IOnlineRecoveryProperties
  {
    public string Condition { get; set; }

    public int SizeKB { get; set; }

    public string Extension { get; set; }

    public string FileNameTemplate { get; set; }

    public DateTime BackupDate { get; set; }
  }

  [ComVisible(true), Guid("571705f7-0509-11e0-b88e-001d60af2322"), ClassInterface(ClassInterfaceType.None)]
  public class RecoveryFileInfo : IRecoveryFileInfo
  {
    public int FileVersionID { get; set; }

    public string SystemName { get; set; }

    public string FilePath { get; set; }
  }
}

namespace DorbeVex.Api.Online
{
  using System;
  using System.Runtime.InteropServices;

  [ComVisible(true), Guid("571705f9-0509-11e0-b88e-001d60af2322"), ClassInterface(ClassInterfaceType.None)]
  public class FileVersion : IFileVersion
  {
    public int FileVersionID { get; set; }

    public DateTime VersionDate { get; set; }

    public long Size { get; set; }
  }
}
