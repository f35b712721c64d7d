using System;
using System.Collections.Generic;
using System.Linq;
using DorbeVex.Library.FileSystem.SmartScanner;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    /// <summary>
    /// One named group of the smart scanner (Documents, Images, ...): the extensions and sizes it
    /// takes, and the files a scan found for it.
    /// </summary>
    public class SmartScannerAccumulator
    {
        private readonly object _sync = new object();
        private readonly List<DataUnit> _files = new List<DataUnit>();

        public SmartScannerAccumulator(string name)
        {
            Guard.AgainstNullOrEmpty(name, "name");
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The name as the user reads it: the five accumulators of the scan settings have their
        /// texts in the resources; any other shows its name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                switch (Name)
                {
                    case "Documents": return Properties.Resources.SmartScannerAccumulator_DocumentsName_Documents;
                    case "Images": return Properties.Resources.SmartScannerAccumulator_ImagesName_Images;
                    case "Music": return Properties.Resources.SmartScannerAccumulator_MusicName_Music;
                    case "Videos": return Properties.Resources.SmartScannerAccumulator_VideosName_Videos;
                    case "Custom": return Properties.Resources.SmartScannerAccumulator_CustomName_Custom;
                    default: return Name;
                }
            }
        }

        public bool Enabled { get; set; }

        public FilterExtension FilterFileExtension { get; set; }

        public FilterSize FilterFileSize { get; set; }

        public int FilesCount
        {
            get { lock (_sync) { return _files.Count; } }
        }

        public void Add(DataUnit file)
        {
            lock (_sync) { _files.Add(file); }
        }

        public DataUnit Get(int index)
        {
            lock (_sync) { return _files[index]; }
        }

        public void Sort(Comparison<DataUnit> comparison)
        {
            lock (_sync) { _files.Sort(comparison); }
        }

        /// <summary>
        /// Drops the found files at or below the path, ignoring case.
        /// </summary>
        public void Remove(string path)
        {
            var folder = path.TrimEnd('\\', '/');
            lock (_sync)
            {
                _files.RemoveAll(f =>
                {
                    var filePath = f.Path();
                    return string.Equals(filePath, folder, StringComparison.OrdinalIgnoreCase)
                           || (filePath.StartsWith(folder, StringComparison.OrdinalIgnoreCase) && filePath.Length > folder.Length && (filePath[folder.Length] == '\\' || filePath[folder.Length] == '/'));
                });
            }
        }

        public DataUnit[] Files()
        {
            lock (_sync) { return _files.ToArray(); }
        }

        public void Clear()
        {
            lock (_sync) { _files.Clear(); }
        }
    }
}
