using System;
using System.Collections.Generic;
using System.Linq;
using DorbeVex.Library.FileSystem.SmartScanner;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    /// <summary>
    /// The scan settings (DorbeVex.Library.FileSystem.SmartScanner.ScanSettings: accumulators,
    /// included and excluded folders, ScanAll) with what the engines and the wizard keep beside
    /// them: the five accumulators (Documents, Images, Music, Videos, Custom), the personal folders
    /// of the Windows user, the files and types left out, and, after a scan, the volumes it built
    /// and the files it found.
    /// </summary>
    public class SmartScannerSettings : ScanSettings
    {
        private static readonly char[] TypeSeparators = { ';', ',', ' ' };

        private readonly SmartScannerAccumulator _custom;
        private readonly List<string> _personalFolders;
        private readonly List<string> _excludeFiles = new List<string>();

        private bool _scanJustPersonal;
        private bool _doNotScan;
        private string _excludeFileTypesString = string.Empty;
        private string _customFileTypesString = string.Empty;

        public SmartScannerSettings(SmartScannerAccumulator documents, SmartScannerAccumulator images, SmartScannerAccumulator music,
            SmartScannerAccumulator videos, SmartScannerAccumulator custom, IEnumerable<string> personalFolders)
        {
            foreach (var accumulator in new[] { documents, images, music, videos, custom })
            {
                Add(accumulator);
            }
            _custom = custom;
            _personalFolders = (personalFolders ?? Enumerable.Empty<string>()).Where(f => !string.IsNullOrEmpty(f)).ToList();
        }

        /// <summary>
        /// Set by every change of what is scanned; the caller resets it once saved.
        /// </summary>
        public bool HasChanges { get; set; }

        public bool ScanJustPersonal
        {
            get => _scanJustPersonal;
            set { _scanJustPersonal = value; HasChanges = true; }
        }

        public bool DoNotScan
        {
            get => _doNotScan;
            set { _doNotScan = value; HasChanges = true; }
        }

        /// <summary>
        /// Extensions the scan never takes, such as "tmp; temp; log".
        /// </summary>
        public string ExcludeFileTypesString
        {
            get => _excludeFileTypesString;
            set { _excludeFileTypesString = value ?? string.Empty; HasChanges = true; }
        }

        /// <summary>
        /// Extensions of the Custom accumulator, such as "dwg; psd".
        /// </summary>
        public string CustomFileTypesString
        {
            get => _customFileTypesString;
            set
            {
                _customFileTypesString = value ?? string.Empty;
                var types = SplitTypes(_customFileTypesString);
                _custom.FilterFileExtension = new FilterExtension(types.Length == 0 ? new[] { string.Empty } : types);
                HasChanges = true;
            }
        }

        /// <summary>
        /// The personal folders of the Windows user and the folders included beside them.
        /// </summary>
        public string[] PersonalAndAdditionalFolders => _personalFolders.Concat(IncludeFolders).ToArray();

        public string[] ExcludeFiles => _excludeFiles.ToArray();

        /// <summary>
        /// The volumes the last scan built, with the found files below them; null before a scan.
        /// </summary>
        public DataUnit[] Volumes { get; set; }

        /// <summary>
        /// Excludes the folder even when it was included: it is taken out of the included folders.
        /// </summary>
        public long ExcludeFolderByForce(string folder)
        {
            long size = ScannedSizeAt(folder);
            Exclude(folder);
            if (!IsExcluded(folder)) { Exclude(new[] { folder }); }
            HasChanges = true;
            return size;
        }

        /// <summary>
        /// Leaves the file out; the size of it among the found files is what leaves the backup set.
        /// </summary>
        public long ExcludeFile(string file)
        {
            long size = ScannedSizeAt(file);
            if (!Contains(_excludeFiles, file)) { _excludeFiles.Add(file); }
            HasChanges = true;
            return size;
        }

        /// <summary>
        /// Whether the backup tree may exclude the folder: not when it or a folder above it is
        /// excluded already, nor when it is itself a scanned (personal or added) folder.
        /// </summary>
        public ExcludeResult CanExclude(string folder)
        {
            if (ExcludeFolders.Any(e => IsAtOrBelow(folder, e))) { return ExcludeResult.AlreadyExcluded; }
            if (Contains(PersonalAndAdditionalFolders, folder)) { return ExcludeResult.InInclusionList; }
            if (PersonalAndAdditionalFolders.Any(f => IsAtOrBelow(f, folder))) { return ExcludeResult.HasIncludedChildren; }
            if (ExcludeFolders.Any(e => IsAtOrBelow(e, folder))) { return ExcludeResult.PartiallyExcluded; }
            return ExcludeResult.Allowed;
        }

        private long ScannedSizeAt(string path)
        {
            return ScannedFiles.Where(f => IsAtOrBelow(f.Path(), path)).Sum(f => f.Size);
        }

        /// <summary>
        /// Adds a folder to scan besides the personal folders; one that is there already is not
        /// added twice.
        /// </summary>
        public void IncludePersonalFolder(string folder)
        {
            if (!Contains(PersonalAndAdditionalFolders, folder)) { Include(folder); }
            HasChanges = true;
        }

        /// <summary>
        /// The folders a scan of the volume starts from: the volume itself when all is scanned,
        /// else the personal and added folders on it.
        /// </summary>
        public string[] InclusionsFor(Volume volume)
        {
            if (ScanAll) { return new[] { volume.Name + "\\" }; }
            return PersonalAndAdditionalFolders.Where(f => IsOnVolume(f, volume)).ToArray();
        }

        public string[] ExclusionsFor(Volume volume)
        {
            return ExcludeFolders.Where(f => IsOnVolume(f, volume)).ToArray();
        }

        /// <summary>
        /// A folder counts as scanned when it lies at or below a scanned folder and not at or below
        /// an excluded one.
        /// </summary>
        public bool WasScanned(DataUnit folder)
        {
            var path = folder.Path();
            var roots = ScanAll ? (Volumes ?? new DataUnit[0]).Select(v => v.Path()) : PersonalAndAdditionalFolders;
            return roots.Any(r => IsAtOrBelow(path, r)) && !ExcludeFolders.Any(e => IsAtOrBelow(path, e));
        }

        /// <summary>
        /// Takes the found files at or below the path out of the results.
        /// </summary>
        public void ExcludeFromResults(string path)
        {
            if (string.IsNullOrEmpty(path)) { return; }
            foreach (var accumulator in Accumulators()) { accumulator.Remove(path); }
        }

        /// <summary>
        /// The files found by the enabled accumulators.
        /// </summary>
        public List<DataUnit> ScannedFiles => Accumulators().Where(a => a.Enabled).SelectMany(a => a.Files()).ToList();

        public int SmartScannerFilesCount => ScannedFiles.Count;

        /// <summary>
        /// Forgets the results of the last scan.
        /// </summary>
        public void Clear()
        {
            foreach (var accumulator in Accumulators()) { accumulator.Clear(); }
            Volumes = null;
        }

        private static string[] SplitTypes(string types)
        {
            return (types ?? string.Empty).Split(TypeSeparators, StringSplitOptions.RemoveEmptyEntries)
                                          .Select(t => t.Trim().TrimStart('.', '*'))
                                          .Where(t => t.Length > 0)
                                          .ToArray();
        }

        private static bool Contains(IEnumerable<string> list, string item)
        {
            return list.Any(f => string.Equals(f, item, StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsOnVolume(string path, Volume volume)
        {
            return path.StartsWith(volume.Name, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsAtOrBelow(string path, string folder)
        {
            var root = folder.TrimEnd('\\', '/');
            return string.Equals(path.TrimEnd('\\', '/'), root, StringComparison.OrdinalIgnoreCase)
                   || (path.StartsWith(root, StringComparison.OrdinalIgnoreCase) && path.Length > root.Length && (path[root.Length] == '\\' || path[root.Length] == '/'));
        }
    }
}
