/*
 * Disk check result laid out with Pack = 1, so fields sit byte-adjacent with no padding when
 * marshaled, ending with embedded NTFS details.
 */
using System;
using System.Runtime.InteropServices;

namespace Jalderia.Common
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JalderiaCheckDiskInfo
    {
        /// <summary>
        /// Because of Pack = 1, the size of CheckStatus alone sets the offset at which Res begins.
        /// </summary>
        public CheckStatus ExitStatus;
        public UInt32 Res;
        public UInt32 Fs;
        public UInt64 TotalClusters;
        public UInt64 FreeClusters;
        public UInt64 BytesPerCluster;
        public UInt64 TotalFiles;
        public UInt64 UserFiles;
        public UInt64 TotalDirs;
        public UInt64 BadClusters;
        public UInt64 FragmentsPerBad;
        public UInt64 BytesPerUserData;
        public UInt64 BytesPerDirs;
        public UInt64 BytesPerMetaFiles;
        /// <summary>
        /// Ntfs is embedded by value, so its own packed layout follows the last UInt64 directly.
        /// </summary>
        public JalderiaCheckNtfsInfo Ntfs;
    }
}
