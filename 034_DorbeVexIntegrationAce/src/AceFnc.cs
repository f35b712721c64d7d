/*
 * Declares the native entry points of AceV2.Dll for platform invoke, together with the constants
 * and parameter structures they take. Each structure is passed by reference and uses Pack = 1, so
 * its fields follow one another with no padding. Every structure ends in a private byte array
 * marshaled inline: 56 bytes in the add structure and 64 in all the others. Strings are marshaled
 * as pointers to ANSI text by default, and each call returns an int whose meaning the native
 * library defines.
 */
namespace DorbeVex.Integration.Ace
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    public class AceFnc
    {
        // ACESetTimeType parameter
        public const int ACE_SETTIME_MODIFY = 0;
        public const int ACE_SETTIME_KEEP = 1;
        public const int ACE_SETTIME_LASTFILE = 2;

        // AddSFX parameters
        public const string ACE_SFX_NONE = "none";
        public const string ACE_SFX_DEFAULT = "default";

        // ACEAddMode
        public const int ACE_ADD_MODE_ADD = 0;
        /// <summary>
        /// These are plain int constants with no enum type, so any int can be passed where a mode
        /// is expected; nothing here checks the range 0 to 3.
        /// </summary>
        public const int ACE_ADD_MODE_MOVE = 1;
        public const int ACE_ADD_MODE_FRESH = 2;
        public const int ACE_ADD_MODE_UPDATE = 3;

        // ACEVolume
        public const int ACE_VOLUME_NONE = -1;
        /// <summary>
        /// Both values are negative, so they stay distinct from any non-negative size stored in an
        /// int field such as VolumeSize.
        /// </summary>
        public const int ACE_VOLUME_AUTO = -2;

        // ACESavePath
        public const int ACE_SAVEPATH_RECURSED = 0;
        public const int ACE_SAVEPATH_NONE = 1;
        public const int ACE_SAVEPATH_FULL = 2;
        public const int ACE_SAVEPATH_DRIVE = 3;

        // ACEReadSFXData
        public const int ACE_READSFXDATA_ENGLISH = 0;
        /// <summary>
        /// Language indexes run from 0 to 9 without gaps; because they are non-negative constants,
        /// they can be assigned directly to the uint LanguageIndex field.
        /// </summary>
        public const int ACE_READSFXDATA_GERMAN = 1;
        public const int ACE_READSFXDATA_DUTCH = 2;
        public const int ACE_READSFXDATA_SPANISH = 3;
        public const int ACE_READSFXDATA_RUSSIAN = 4;
        public const int ACE_READSFXDATA_POLISH = 5;
        public const int ACE_READSFXDATA_PORTUGUESE = 6;
        public const int ACE_READSFXDATA_FINNISH = 7;
        public const int ACE_READSFXDATA_ROMANIAN = 8;
        public const int ACE_READSFXDATA_CZECH = 9;

        // AceDeleteStruc
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct sACEDeleteStruc
        {
            /// <summary>
            /// Structures embedded by value, as Files and CompressParams are here, are laid out
            /// inline within this block rather than reached through a pointer.
            /// </summary>
            public sACEFilesStruc Files;
            public string DecryptPassword;
            public sACECompressParamsStruc CompressParams;
            public uint TimeSet;
            /// <summary>
            /// This field is private and never set in this code; ByValArray makes it take 4 * 16 =
            /// 64 bytes after TimeSet in the native layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4 * 16))] private byte[] Dummy;
        }

        // AceAddStruc
        [StructLayout(LayoutKind.Sequential, Pack = 1), SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public struct sACEAddStruc
        {
            public sACEFilesStruc Files;
            public string DestinationDir;
            public int Mode;            // Int
            public int SavePath;        // Int
            public string EncryptPassword;
            public string DecryptPassword;
            public sACECompressParamsStruc CompressParams;
            /// <summary>
            /// By default each bool is marshaled as a 4-byte Win32 BOOL, so these five flags take
            /// 20 bytes, not 5.
            /// </summary>
            public bool MainComment;
            public bool Solid;
            public bool Lock;
            public bool RecoveryRecord;
            public bool AV;
            /// <summary>
            /// The native Int takes 4 bytes in the layout, as a C# int does.
            /// </summary>
            public int VolumeSize;      // Int
            /// <summary>
            /// Like the other string fields, SFXName is sent as a pointer, so its size in the
            /// layout, and the size of every structure holding strings, depends on whether the
            /// process is 32-bit or 64-bit.
            /// </summary>
            public string SFXName;
            public uint TimeSet;        // DWord
            public bool SaveNTFSSecurity;
            public bool SaveNTFSStreams;
            /// <summary>
            /// The tail here is 56 bytes rather than the 64 used by the other structures.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)] private byte[] dummy;
        }

        // AceSetCommentsStruc
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct sACESetCommentsStruc
        {
            public sACEFilesStruc Files;
            public uint TimeSet;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4 * 16))] private byte[] dummy;
        }

        // AceEncryptFilesSruc
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct sACEEncryptFilesStruc
        {
            public sACEFilesStruc Files;
            public string EncryptPassword;
            public string DecryptPassword;
            public uint TimeSet;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4 * 16))] private byte[] dummy;
        }

        // AceAddSFXStruc
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct sACEAddSFXStruc
        {
            public string SFXName;
            public string SFXArchiveName;
            public uint TimeSet;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4 * 16))] private byte[] dummy;
        }

        // AceLockStruc
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct sACELockStruc
        {
            public uint TimeSet;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4 * 16))] private byte[] dummy;
        }

        // AceAddRecoveryRecordStruc
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct sACEAddRecoveryRecordStruc
        {
            public uint TimeSet;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4 * 16))] private byte[] dummy;
        }

        // AceAddAVStruc
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct sACEAddAVStruc
        {
            public uint TimeSet;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4 * 16))] private byte[] dummy;
        }

        // AceReadSFXDataStruc
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct sACEReadSFXDataStruc
        {
            public uint LanguageIndex;
            public string ShortTitle;
            public string MediumTitle;
            public string LongTitle;
            public string Description;
            public uint Start;
            public uint Size;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4 * 16))] private byte[] dummy;
        }

        // AceRepairStruc
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct sACERepairStruc
        {
            public string RepairedArchiveName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4 * 16))] private byte[] dummy;
        }

        // AceRegisterStruc
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct sACERegisterStruc
        {
            /// <summary>
            /// RegCode is an inline array of 2 * 16 + 1 = 33 chars; under the default ANSI char set
            /// each char is marshaled as one byte, so the field takes 33 bytes, and Pack = 1 lets
            /// the dummy array follow without padding.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (2 * 16 + 1))] public char[] RegCode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4 * 16))] private byte[] dummy;
        }

        // ACE DLL functions
        [DllImport("AceV2.Dll")]
        public static extern int ACEDelete(string ArchiveName, ref AceFnc.sACEDeleteStruc Delete);

        /// <summary>
        /// The structure is passed by ref, so native code reads the caller's fields, and any
        /// changes it makes are copied back into the managed struct when the call returns.
        /// </summary>
        [DllImport("AceV2.Dll")]
        public static extern int ACEAdd(string ArchiveName, ref AceFnc.sACEAddStruc Add);

        [DllImport("AceV2.Dll")]
        public static extern int ACEReadSFXData(string SFXName, ref AceFnc.sACEReadSFXDataStruc SFXData);

        [DllImport("AceV2.Dll")]
        public static extern int ACERepair(string ArchiveName, ref AceFnc.sACERepairStruc Repair);

        [DllImport("AceV2.Dll")]
        public static extern int ACESetComments(string ArchiveName, ref AceFnc.sACESetCommentsStruc SetComments);

        [DllImport("AceV2.Dll")]
        public static extern int ACEEncryptFiles(string ArchiveName, ref AceFnc.sACEEncryptFilesStruc EncryptFiles);

        [DllImport("AceV2.Dll")]
        public static extern int ACEAddSFX(string ArchiveName, ref AceFnc.sACEAddSFXStruc AddSFXModule);

        [DllImport("AceV2.Dll")]
        public static extern int ACELock(string ArchiveName, ref AceFnc.sACELockStruc Lock);

        [DllImport("AceV2.Dll")]
        public static extern int ACEAddRecoveryRecord(string ArchiveName, ref AceFnc.sACEAddRecoveryRecordStruc AddRecoveryRecord);

        [DllImport("AceV2.Dll")]
        public static extern int ACEAddAV(string ArchiveName, ref AceFnc.sACEAddAVStruc AddAV);

        /// <summary>
        /// Unlike the other calls, ACERegister takes no archive name, only the registration
        /// structure.
        /// </summary>
        [DllImport("AceV2.Dll")]
        public static extern int ACERegister(ref AceFnc.sACERegisterStruc Register);

        [DllImport("AceV2.Dll")]
        public static extern int ACEShowRegisterDialog();
    }
}
