using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Settings;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// One restore: the units chosen for it, where they go and how, and the restore's own events
    /// and temporary folders. The systems are the tree tops of the chosen units; each system's
    /// recovery root is where its checked units branch (RecoveryRootFinder), null when none is.
    /// </summary>
    public class RecoveryContext : IRecoveryContext
    {
        private readonly IReadOnlyList<DataUnit> _units;

        public RecoveryContext(IEnumerable<DataUnit> units, Account account, string recoveryDirectory, long totalSize, bool includePath,
            bool turnOffFailOverRecovery = false, bool recoverAllVersion = false, bool recoveringToOriginalLocation = false)
        {
            _units = units.ToList();
            Account = account;
            RecoveryDirectory = recoveryDirectory;
            TotalSize = totalSize;
            IncludePath = includePath;
            TurnOffFailOverRecovery = turnOffFailOverRecovery;
            RecoverAllVersion = recoverAllVersion;
            RecoveringToOriginalLocation = recoveringToOriginalLocation;

            RecoveryId = Guid.NewGuid().ToString("N");
            TempDirectory = Path.Combine(ApplicationSettings.TempFolderDefault, "Recovery", RecoveryId);
            UncompressDirectory = Path.Combine(TempDirectory, "Uncompress");
            EventAggregator = new EventAggregator();

            Systems = _units.Select(unit => unit.Root()).Distinct().ToList();
            var roots = new Dictionary<DataUnit, DataUnit>();
            foreach (var system in Systems)
            {
                var finder = new RecoveryRootFinder();
                system.Enumerate(finder);
                roots[system] = finder.RecoveryRoot;
            }
            RecoveryRoots = roots;
            TotalCount = GetRecoveryFiles().Count();
        }

        public Account Account { get; }
        public IEventAggregator EventAggregator { get; }
        public string RecoveryDirectory { get; private set; }
        public bool RecoveringToOriginalLocation { get; }
        public string TempDirectory { get; }
        public string UncompressDirectory { get; }
        public string RecoveryId { get; }
        public IReadOnlyList<DataUnit> Systems { get; }
        public long TotalSize { get; }
        public int TotalCount { get; }
        public bool TurnOffFailOverRecovery { get; }
        public bool RecoverAllVersion { get; }
        public bool IncludePath { get; }
        public IReadOnlyDictionary<DataUnit, DataUnit> RecoveryRoots { get; }

        /// <summary>
        /// The files to restore: each chosen file, and every file below each chosen folder, each once (a chosen
        /// file may lie below a chosen folder).
        /// </summary>
        public IEnumerable<DataUnit> GetRecoveryFiles()
        {
            var files = new List<DataUnit>();
            foreach (var unit in _units)
            {
                if (unit is ContainerDataUnit container)
                    container.Enumerate(_ => true, files.Add);
                else
                    files.Add(unit);
            }
            return files.Distinct();
        }

        public void Cleanup()
        {
            if (Directory.Exists(TempDirectory))
                Directory.Delete(TempDirectory, true);
        }

        public void SetRecoveryDirectory(string recoveryDirectory)
        {
            RecoveryDirectory = recoveryDirectory;
        }
    }
}
