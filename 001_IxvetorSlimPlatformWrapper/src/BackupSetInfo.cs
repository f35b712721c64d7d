using System;
using System.Runtime.InteropServices;

namespace Ixvetor.SlimPlatform.Wrapper
{
    /// <summary>
    /// One backup set of a data catalog, as the engine's enumeration callback hands it over.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct BackupSetInfo
    {
        [MarshalAs(UnmanagedType.LPWStr)] public string BackupId;
        public long CreationTime;
        [MarshalAs(UnmanagedType.U1)] public bool IsFullBackup;
        [MarshalAs(UnmanagedType.LPWStr)] public string Volumes;

        public override string ToString()
        {
            return string.Format("BackupId: {0}{4}Created: {1:u}{4}Full: {2}{4}Volumes: {3}",
                BackupId, DateTime.FromFileTimeUtc(CreationTime), IsFullBackup, Volumes, Environment.NewLine);
        }
    }
}
