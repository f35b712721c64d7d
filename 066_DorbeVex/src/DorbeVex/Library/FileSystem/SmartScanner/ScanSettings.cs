/*
 * Holds a folder scan's configuration: included and excluded paths, shell folders counted as
 * personal, skipped folder names, and named accumulators whose extension filters are merged.
 * TryIncludeDirectory is the checked way to add a path. It tests network location, existing
 * inclusion, exclusion, nesting and personal status in that order before calling Include. ScanAll
 * swaps the include list for the fixed volume roots and restores the saved list when cleared. List
 * lookups are exact, case-sensitive matches unless noted.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DorbeVex.Library.Core;
using DorbeVex.Client.Library.Pinvoke;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using Path = System.IO.Path;

namespace DorbeVex.Library.FileSystem.SmartScanner
{
    public class ScanSettings
    {
        private readonly List<string> personalFolders = new List<string>();
        private readonly List<string> excludeFolders = new List<string>();
        /// <summary>
        /// Keyed by accumulator name, so names must be unique.
        /// </summary>
        private readonly Dictionary<string, SmartScannerAccumulator> accumulators = new Dictionary<string, SmartScannerAccumulator>();

        private bool scanAll;
        private List<string> includeFolders = new List<string>();
        /// <summary>
        /// Holds the user's include list while ScanAll is on. It stays null until ScanAll is first
        /// set to true.
        /// </summary>
        private List<string> includeFoldersCache;

        public ScanSettings()
        {
            // My Videos comes from a native helper and is added only when non-empty. The other
            // shell folders are added as returned, empty strings included.
            var video = Win32Api.MyVideos;

            personalFolders.AddRange(new[]{
                Environment.GetFolderPath(Environment.SpecialFolder.Favorites),
                Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
                Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
            });

            if (!String.IsNullOrEmpty(video))
                personalFolders.Add(video);

            FolderNamesToExclude = new FilterName(new[] { "Recycler", "Recycled", "$Recycle.bin" });
        }

        public void Add(SmartScannerAccumulator accumulator)
        {
            try
            {
                accumulators.Add(accumulator.Name, accumulator);
            }
            catch (ArgumentException)
            {
                // Dictionary.Add throws ArgumentException on a duplicate name, which is rethrown
                // as the scanner's own exception.
                throw SmartScannerException.AccumulatorAlreadyExists(accumulator.Name);
            }

        }

        public void Remove(string accumulatorName)
        {
            var exists = GetAccumulator(accumulatorName);
            if (exists == null) throw SmartScannerException.AccumulatorDoesntExists(accumulatorName);

            accumulators.Remove(accumulatorName);
        }

        public bool IsIncluded(string path)
        {
            return includeFolders.Contains(path);
        }

        public void Include(string path)
        {
            if (IsExcluded(path))
            {
                excludeFolders.Remove(path);
            }

            // No duplicate check here; TryIncludeDirectory rejects already-included paths before
            // reaching this call.
            includeFolders.Add(path);
        }

        /// <summary>
        /// Only drops the path from the include list; it does not add the path to the exclusion
        /// list.
        /// </summary>
        public void Exclude(string path)
        {
            if (IsIncluded(path))
                includeFolders.Remove(path);
        }

        public void Exclude(IEnumerable<string> pathes)
        {
            // Appends the paths as given, with no duplicate check and no removal from the include
            // list.
            excludeFolders.AddRange(pathes);
        }

        public bool IsExcluded(string dir)
        {
            return excludeFolders.Contains(dir);
        }

        private bool IsSubExcluded(string path)
        {
            // Matches only paths strictly below an exclusion. The appended separator keeps
            // C:\Data2 from matching exclusion C:\Data, and the exact path is left to IsExcluded.
            var exc = excludeFolders.Find(exclusion => path.StartsWith(exclusion + Path.DirectorySeparatorChar));

            return !String.IsNullOrEmpty(exc);
        }

        public FilterName FolderNamesToExclude { get; private set; }
        /// <summary>
        /// Each of these returns a copy, so callers cannot change the lists through them.
        /// </summary>
        public string[] IncludeFolders { get { return includeFolders.ToArray(); } }
        public string[] ExcludeFolders { get { return excludeFolders.ToArray(); } }
        public string[] PersonalFolders { get { return personalFolders.ToArray(); } }

        public bool ScanAll
        {
            get { return scanAll; }

            set
            {
                if (value == scanAll)
                    return;

                scanAll = value;

                if (scanAll)
                {
                    // Keeps the list object itself. Paths added while ScanAll is on go into the
                    // volume list and are dropped when ScanAll is switched off.
                    includeFoldersCache = includeFolders;
                    includeFolders = new List<string>();

                    foreach (var vol in VolumeHelper.FixedVolumes())
                        includeFolders.Add(vol.Path());
                }
                else
                {
                    if (includeFoldersCache != null)
                        includeFolders = includeFoldersCache;
                }
            }
        }

        public string[] IncludeFoldersCache
        {
            get
            {
                return includeFoldersCache != null
                    ? includeFoldersCache.ToArray()
                    : new string[0];
            }
        }

        public string[] GetInclusionsFor(Node node)
        {
            // Returns the entries that start with the node's path, meaning the node itself and
            // anything beneath it, by plain prefix.
            return includeFolders.FindAll(inc => inc.StartsWith(node.Path)).ToArray();
        }

        public string[] GetExclusionsFor(Node node)
        {
            return excludeFolders.FindAll(exc => exc.StartsWith(node.Path)).ToArray();
        }

        public SmartScannerAccumulator GetAccumulator(string accumulatorName)
        {
            SmartScannerAccumulator accumulator;

            return accumulators.TryGetValue(accumulatorName, out accumulator) ? accumulator : null;
        }

        public SmartScannerAccumulator[] Accumulators()
        {
            // A snapshot array; later Add or Remove calls do not affect it.
            var copy = new SmartScannerAccumulator[accumulators.Count];

            accumulators.Values.CopyTo(copy, 0);

            return copy;
        }

        public FilterExtension CombinedExtensionsFilter()
        {
            var extensions = new List<string>();

            foreach (SmartScannerAccumulator accumulator in accumulators.Values)
            {
                // Extensions are concatenated as they are, so one repeated across accumulators
                // appears more than once.
                extensions.AddRange(accumulator.FilterFileExtension.Extensions);
            }

            return new FilterExtension(extensions.ToArray());
        }

        public bool IsPersonal(string path)
        {
            return personalFolders.Contains(path);
        }

        public bool TryIncludeDirectory(string path, out IncludeResult result)
        {
            result = IncludeResult.Success;

            // UNC paths and drives reported as network drives are refused with InExclusionList,
            // the same result as an explicit exclusion.
            if (IsNetworkLocation(path))
            {
                result = IncludeResult.InExclusionList;
                return false;
            }

            // GetPathRoot gives a form such as Z:\, which matches DriveInfo.Name for a mapped
            // drive Z.
            var vol = Path.GetPathRoot(path);
            var drives = DriveInfo.GetDrives();
            foreach (var drive in drives)
            {
                if (string.Equals(drive.Name, vol, StringComparison.OrdinalIgnoreCase) && DriveType.Network == drive.DriveType)
                {
                    result = IncludeResult.InExclusionList;
                    return false;
                }
            }

            if (IsIncluded(path))
            {
                result = IncludeResult.AlreadyIncluded;
                return false;
            }

            if (IsExcluded(path) || IsSubExcluded(path))
            {
                result = IncludeResult.InExclusionList;
                return false;
            }

            foreach (var incPath in includeFolders)
            {
                var folder = incPath.TrimEnd('\\', '/');
                // A case-insensitive test that the path equals or lies below an included folder.
                // Included C:\Docs\ trims to C:\Docs, so C:\Docs\A matches through the backslash
                // while C:\Docs2 does not.
                if (path.StartsWith(folder, StringComparison.OrdinalIgnoreCase) &&
                    (path.Length == folder.Length || path[folder.Length] == '\\' || path[folder.Length] == '/'))
                {
                    result = IncludeResult.SubfolderOfAlreadyIncluded;
                    return false;
                }
            }

            // IsIncluded is already false here, so every personal folder that was not caught above
            // is refused.
            if (IsPersonal(path) && !IsIncluded(path))
            {
                result = IncludeResult.AlreadyIncludedButIgnored;
                return false;
            }

            Include(path);

            return true;
        }

        private bool IsNetworkLocation(string path)
        {
            return path.StartsWith(@"\\");
        }

    }
}
