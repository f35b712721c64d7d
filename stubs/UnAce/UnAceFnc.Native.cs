// Stands for the entry points of the native unace library (UnAceV2.dll, a Windows DLL that is not
// available): ACEInitDll and ACEExtract as 034's AceWrap calls them. The decompressor itself is not here,
// so an extraction always fails, and it tells why through the caller's own error callback and codes:
// 0x227 for an archive that does not exist, 0x224 for a file that is not an ACE archive, and 0x206
// (could not init the library) for a real ACE archive it cannot unpack.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DorbeVex.Integration.Ace
{
  public partial class UnAceFnc
  {
    private const int ACE_OK = 0;
    private const int ACE_FAILED = 1;
    private const uint ACE_GLOBAL_STRUCTURE = 0;
    private const uint ACE_ARCHIVE_STRUCTURE = 1;

    [ThreadStatic] private static IntPtr initData;

    public static int ACEInitDll(IntPtr DllData)
    {
      initData = DllData;
      return ACE_OK;
    }

    public static int ACEExtract(string ArchiveName, ref sACEExtractStruc Extract)
    {
      if (initData == IntPtr.Zero)
        return ACE_FAILED;

      var global = ((sACEInitDllStruc)Marshal.PtrToStructure(initData, typeof(sACEInitDllStruc))).GlobalData;
      if (!File.Exists(ArchiveName))
        ReportArchiveError(global, ArchiveName, 0x227);
      else if (!IsAceArchive(ArchiveName))
        ReportArchiveError(global, ArchiveName, 0x224);
      else
      {
        var error = new sACECallbackGlobalStruc { StructureType = ACE_GLOBAL_STRUCTURE, Code = 0x206, GlobalData = initData };
        Call(global.ErrorCallbackProc, error);
      }
      return ACE_FAILED;
    }

    // An ACE archive holds "**ACE**" at offset 7 of its first header.
    private static bool IsAceArchive(string archiveName)
    {
      var head = new byte[14];
      using (var stream = File.OpenRead(archiveName))
      {
        if (stream.Read(head, 0, head.Length) < head.Length)
          return false;
      }
      return Encoding.ASCII.GetString(head, 7, 7) == "**ACE**";
    }

    private static void ReportArchiveError(sACEGlobalDataStruc global, string archiveName, uint code)
    {
      var archiveData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(sACEArchiveDataStruc)));
      try
      {
        Marshal.StructureToPtr(new sACEArchiveDataStruc { ArchiveName = archiveName }, archiveData, false);
        var error = new sACECallbackArchiveStruc { StructureType = ACE_ARCHIVE_STRUCTURE, Code = code, GlobalData = initData, ArchiveData = archiveData };
        Call(global.ErrorCallbackProc, error);
        Marshal.DestroyStructure(archiveData, typeof(sACEArchiveDataStruc));
      }
      finally
      {
        Marshal.FreeHGlobal(archiveData);
      }
    }

    private static void Call<T>(dACEErrorCallback callback, T structure) where T : struct
    {
      var ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
      try
      {
        Marshal.StructureToPtr(structure, ptr, false);
        callback(ptr);
        Marshal.DestroyStructure(ptr, typeof(T));
      }
      finally
      {
        Marshal.FreeHGlobal(ptr);
      }
    }
  }
}
