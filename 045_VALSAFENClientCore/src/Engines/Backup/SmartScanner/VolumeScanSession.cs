using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DorbeVex.Library.FileSystem.SmartScanner;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    /// <summary>
    /// What one scan of one volume takes: the folders to include and exclude, the extensions of
    /// the files to find, the folder names to skip, and the cancel token.
    /// </summary>
    public class VolumeScanSession
    {
        public VolumeScanSession(Volume volume, IEnumerable<string> inclusions, IEnumerable<string> exclusions,
            FilterExtension filterExtension, FilterName folderNamesToExclude, CancellationToken cancel)
        {
            Volume = volume;
            Inclusions = inclusions.ToList();
            Exclusions = exclusions.ToList();
            FilterExtension = filterExtension;
            FolderNamesToExclude = folderNamesToExclude;
            Cancel = cancel;
        }

        /// <summary>
        /// A scan asked for by the local helper service (the scan job of the SDK).
        /// </summary>
        public VolumeScanSession(ScanNtfsVolumeJobRequest request, CancellationToken cancel)
            : this(new Volume(request.VolumeName, null),
                   request.Inclusions ?? new string[0],
                   request.Exclusions ?? new string[0],
                   new FilterExtension(request.FilterExtension ?? new string[0]),
                   new FilterName(request.FolderNamesToExclude ?? new string[0]),
                   cancel)
        {
        }

        public Volume Volume { get; }

        public List<string> Inclusions { get; }

        public List<string> Exclusions { get; }

        public FilterExtension FilterExtension { get; }

        public FilterName FolderNamesToExclude { get; }

        public CancellationToken Cancel { get; }
    }
}
