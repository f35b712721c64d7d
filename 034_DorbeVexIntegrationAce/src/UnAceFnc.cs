using System;
using System.Runtime.InteropServices;

namespace DorbeVex.Integration.Ace
{
  // Callback procedures the library calls back into; each answers ACE_CONTINUE, ACE_SKIP or ACE_EXIT.
  public delegate int dACEInfoCallback(IntPtr Info);
  public delegate int dACEErrorCallback(IntPtr Error);
  public delegate int dACERequestCallback(IntPtr Request);
  public delegate int dACEStateCallback(IntPtr State);

  // Comment buffer shared with the library.
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACECommentBufStruc
  {
    public IntPtr Buf;
    public int BufSize;
    public int State;
  }

  // Data global to the library, given at ACEInitDll.
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACEGlobalDataStruc
  {
    public uint MaxArchiveTestBytes;
    public uint MaxFileBufSize;
    public sACECommentBufStruc Comment;
    public string DecryptPassword;
    public string TempDir;
    public dACEInfoCallback InfoCallbackProc;
    public dACEErrorCallback ErrorCallbackProc;
    public dACERequestCallback RequestCallbackProc;
    public dACEStateCallback StateCallbackProc;
  }

  // The archive an operation works on.
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACEArchiveDataStruc
  {
    public string ArchiveName;
  }

  // One file inside an archive.
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACEFileDataStruc
  {
    public string SourceFileName;
    public ulong Size;
    public ulong CompressedSize;
  }

  // Progress within the current file.
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACEProgressDataStruc
  {
    public ulong FileSize;
    public ulong FileProcessedSize;
  }

  // The file selection of an operation.
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACEFilesStruc
  {
    public string SourceDir;
    public string FileList;
    public string ExcludeList;
    public bool FullMatch;
    public bool RecurseSubDirs;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACEV20CompressionStruc
  {
    public bool DoUse;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACECompressParamsStruc
  {
    public uint Level;
    public uint Dictionary;
    public sACEV20CompressionStruc V20Compression;
  }

  // Callback structures: every one starts with StructureType, Code and Operation, so a callback reads the
  // global form first and then the form StructureType names.
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACECallbackGlobalStruc
  {
    public uint StructureType;
    public uint Code;
    public uint Operation;
    public IntPtr GlobalData;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACECallbackArchiveStruc
  {
    public uint StructureType;
    public uint Code;
    public uint Operation;
    public IntPtr GlobalData;
    public IntPtr ArchiveData;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACECallbackArchivedFileStruc
  {
    public uint StructureType;
    public uint Code;
    public uint Operation;
    public IntPtr GlobalData;
    public IntPtr ArchiveData;
    public IntPtr FileData;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACECallbackRealFileStruc
  {
    public uint StructureType;
    public uint Code;
    public uint Operation;
    public IntPtr GlobalData;
    public IntPtr ArchiveData;
    public string FileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACECallbackSpaceStruc
  {
    public uint StructureType;
    public uint Code;
    public uint Operation;
    public IntPtr GlobalData;
    public IntPtr ArchiveData;
    public string Directory;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACECallbackSFXFileStruc
  {
    public uint StructureType;
    public uint Code;
    public uint Operation;
    public IntPtr GlobalData;
    public string SFXFileName;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACECallbackCopyStruc
  {
    public uint StructureType;
    public uint Code;
    public uint Operation;
    public IntPtr GlobalData;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACECallbackProgressStruc
  {
    public uint StructureType;
    public uint Code;
    public uint Operation;
    public IntPtr GlobalData;
    public IntPtr ArchiveData;
    public IntPtr FileData;
    public IntPtr ProgressData;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct sACECallbackCRCCheckStruc
  {
    public uint StructureType;
    public uint Code;
    public uint Operation;
    public IntPtr GlobalData;
    public IntPtr ArchiveData;
    public IntPtr FileData;
    public bool CRCOk;
  }

  /// <summary>
  /// Managed declarations of the native unace (decompression) library: its init and extract parameter
  /// structures and exported functions. The functions themselves are the native library's; this machine
  /// has a stand-in for them (stubs/UnAce).
  /// </summary>
  public partial class UnAceFnc
  {
    // AceInitDllStruc
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sACEInitDllStruc
    {
      public sACEGlobalDataStruc GlobalData;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4 * 16))] private byte[] dummy;
    }

    // AceExtractStruc
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sACEExtractStruc
    {
      public sACEFilesStruc Files;
      public string DestinationDir;
      public int ExcludePath;
      public string DecryptPassword;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4 * 16))] private byte[] dummy;
    }
  }
}
