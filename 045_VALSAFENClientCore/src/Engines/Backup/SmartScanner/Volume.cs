using DorbeVex.Library.FileSystem.SmartScanner;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner.ScanMethods;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    /// <summary>
    /// A fixed local disk as the smart scanner walks it, named as "C:"; the scan builds its folders
    /// and files below it.
    /// </summary>
    public class Volume : BackupsetFolder
    {
        public Volume(string name, string format)
            : base(name)
        {
            Format = format;
        }

        /// <summary>
        /// The file system of the disk, e.g. "NTFS".
        /// </summary>
        public string Format { get; }

        public bool IsScanCompleted { get; set; }

        public DataUnit NewDirectory(string name, bool isChecked)
        {
            return new BackupsetFolder(name) { IsChecked = isChecked };
        }

        public DataUnit NewFile(string name)
        {
            return new BackupsetFile(name);
        }

        /// <summary>
        /// The unit at a full path on this volume, such as "C:\Docs\a.txt"; null when a part is
        /// missing.
        /// </summary>
        public DataUnit Find(string path)
        {
            return FindRelativelyToMe(path);
        }

        /// <summary>
        /// The way the smart scanner reads this volume: its NTFS file table.
        /// </summary>
        public ScanMethod GetOptimumScanMethod(ScanSettings settings)
        {
            return new NtfsScanMethod();
        }
    }
}
