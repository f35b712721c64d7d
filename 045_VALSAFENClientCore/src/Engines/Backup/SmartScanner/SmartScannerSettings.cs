using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    /// <summary>
    /// What the smart scanner looks for and where: the five accumulators (Documents, Images,
    /// Music, Videos, Custom), the personal and added folders it scans (or all fixed volumes), the
    /// folders and files left out, and, after a scan, the volumes it built and the files it found.
    /// </summary>
    public class SmartScannerSettings
    {
        private static readonly char[] TypeSeparators = { ';', ',', ' ' };

        private readonly SmartScannerAccumulator[] _accumulators;
        private readonly SmartScannerAccumulator _custom;
        private readonly List<string> _personalFolders;
        private readonly List<string> _additionalFolders = new List<string>();
        private readonly List<string> _excludeFolders = new List<string>();
        private readonly List<string> _excludeFiles = new List<string>();

        private bool _scanAll;
        private bool _scanJustPersonal;
        private bool _doNotScan;
        private string _excludeFileTypesString = string.Empty;
        private string _customFileTypesString = string.Empty;

        public SmartScannerSettings(SmartScannerAccumulator documents, SmartScannerAccumulator images, SmartScannerAccumulator music,
            SmartScannerAccumulator videos, SmartScannerAccumulator custom, IEnumerable<string> personalFolders)
        {
            _accumulators = new[] { documents, images, music, videos, custom };
            _custom = custom;
            _personalFolders = (personalFolders ?? Enumerable.Empty<string>()).Where(f => !string.IsNullOrEmpty(f)).ToList();
            FolderNamesToExclude = new FilterName("Recycler", "Recycled", "$Recycle.bin");
        }

        /// <summary>
        /// Set by every change of what is scanned; the caller resets it once saved.
        /// </summary>
        public bool HasChanges { get; set; }

        public bool ScanAll
        {
            get => _scanAll;
            set { _scanAll = value; HasChanges = true; }
        }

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
        /// Folders whose names are skipped wherever they are found.
        /// </summary>
        public FilterName FolderNamesToExclude { get; }

        public string[] PersonalAndAdditionalFolders => _personalFolders.Concat(_additionalFolders).ToArray();

        public string[] ExcludeFolders => _excludeFolders.ToArray();

        public string[] ExcludeFiles => _excludeFiles.ToArray();

        /// <summary>
        /// The volumes the last scan built, with the found files below them; null before a scan.
        /// </summary>
        public DataUnit[] Volumes { get; set; }

        public SmartScannerAccumulator[] Accumulators()
        {
            return _accumulators.ToArray();
        }

        public void Exclude(IEnumerable<string> folders)
        {
            foreach (var folder in folders)
            {
                if (!string.IsNullOrEmpty(folder) && !Contains(_excludeFolders, folder)) { _excludeFolders.Add(folder); }
            }
            HasChanges = true;
        }

        /// <summary>
        /// Excludes the folder even when it was added to the scanned folders: it is taken out of
        /// them.
        /// </summary>
        public void ExcludeFolderByForce(string folder)
        {
            _additionalFolders.RemoveAll(f => string.Equals(f, folder, StringComparison.OrdinalIgnoreCase));
            Exclude(new[] { folder });
        }

        public void ExcludeFile(string file)
        {
            if (!Contains(_excludeFiles, file)) { _excludeFiles.Add(file); }
            HasChanges = true;
        }

        /// <summary>
        /// Adds a folder to scan besides the personal folders; one that is there already is not
        /// added twice.
        /// </summary>
        public void IncludePersonalFolder(string folder)
        {
            if (!Contains(_personalFolders, folder) && !Contains(_additionalFolders, folder)) { _additionalFolders.Add(folder); }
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
            return _excludeFolders.Where(f => IsOnVolume(f, volume)).ToArray();
        }

        /// <summary>
        /// The extensions of the enabled accumulators, without the excluded types.
        /// </summary>
        public FilterExtension CombinedExtensionsFilter()
        {
            var excluded = new HashSet<string>(SplitTypes(ExcludeFileTypesString), StringComparer.OrdinalIgnoreCase);
            var extensions = _accumulators.Where(a => a.Enabled)
                                          .SelectMany(a => a.FilterFileExtension.Extensions)
                                          .Where(e => !excluded.Contains(e))
                                          .Distinct(StringComparer.OrdinalIgnoreCase)
                                          .ToArray();
            return new FilterExtension(extensions);
        }

        /// <summary>
        /// A folder counts as scanned when it lies at or below a scanned folder and not at or below
        /// an excluded one.
        /// </summary>
        public bool WasScanned(DataUnit folder)
        {
            var path = folder.Path();
            var roots = ScanAll ? (Volumes ?? new DataUnit[0]).Select(v => v.Path()) : PersonalAndAdditionalFolders;
            return roots.Any(r => IsAtOrBelow(path, r)) && !_excludeFolders.Any(e => IsAtOrBelow(path, e));
        }

        /// <summary>
        /// Takes the found files at or below the path out of the results.
        /// </summary>
        public void ExcludeFromResults(string path)
        {
            if (string.IsNullOrEmpty(path)) { return; }
            foreach (var accumulator in _accumulators) { accumulator.Remove(path); }
        }

        /// <summary>
        /// The files found by the enabled accumulators.
        /// </summary>
        public List<DataUnit> ScannedFiles => _accumulators.Where(a => a.Enabled).SelectMany(a => a.Files()).ToList();

        public int SmartScannerFilesCount => ScannedFiles.Count;

        /// <summary>
        /// Forgets the results of the last scan.
        /// </summary>
        public void Clear()
        {
            foreach (var accumulator in _accumulators) { accumulator.Clear(); }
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
