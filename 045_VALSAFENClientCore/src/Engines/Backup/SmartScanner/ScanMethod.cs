using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DorbeVex.Library.FileSystem.SmartScanner;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    /// <summary>
    /// A way to scan a volume. Scan stores the accumulators by extension for ScanImpl, so one
    /// instance should not run two scans at once. The smart scanner keeps one method per volume
    /// for a whole scan: accumulators are attached to it while it runs, detached once reported,
    /// and Stop cancels it.
    /// </summary>
    public abstract class ScanMethod : Logged, IDisposable
    {
        private readonly object _sync = new object();
        private readonly List<SmartScannerAccumulator> _attached = new List<SmartScannerAccumulator>();
        private CancellationTokenSource _cancel = new CancellationTokenSource();

        protected Dictionary<string, SmartScannerAccumulator> AccumulatorsByExtension { get; private set; }

        protected abstract void ScanImpl(VolumeScanSession session);

        /// <summary>
        /// Each extension goes to the first accumulator that names it.
        /// </summary>
        public void Scan(VolumeScanSession session, IEnumerable<SmartScannerAccumulator> accumulators)
        {
            Guard.AgainstNull(session, "session");
            Guard.AgainstNull(accumulators, "accumulators");

            lock (_sync)
            {
                _attached.Clear();
                _attached.AddRange(accumulators);
                IndexByExtension();
            }
            ScanImpl(session);
        }

        /// <summary>
        /// Scans the volume for the settings: the included and excluded folders on it, the
        /// extensions of all accumulators and the folder names skipped.
        /// </summary>
        public void Scan(ScanSettings settings, Volume volume, IEnumerable<SmartScannerAccumulator> accumulators)
        {
            Guard.AgainstNull(settings, "settings");
            Guard.AgainstNull(volume, "volume");

            var smartSettings = settings as SmartScannerSettings;
            var inclusions = smartSettings != null
                ? smartSettings.InclusionsFor(volume)
                : settings.IncludeFolders.Where(f => f.StartsWith(volume.Name, StringComparison.OrdinalIgnoreCase)).ToArray();
            var exclusions = settings.ExcludeFolders.Where(f => f.StartsWith(volume.Name, StringComparison.OrdinalIgnoreCase));

            var session = new VolumeScanSession(volume, inclusions, exclusions, settings.CombinedExtensionsFilter(),
                settings.FolderNamesToExclude, _cancel.Token);
            Scan(session, accumulators);
        }

        /// <summary>
        /// Lets the accumulator take files from the scan that runs now.
        /// </summary>
        public void Attach(SmartScannerAccumulator accumulator)
        {
            lock (_sync)
            {
                if (!_attached.Contains(accumulator)) { _attached.Add(accumulator); }
                IndexByExtension();
            }
        }

        public void Detach(SmartScannerAccumulator accumulator)
        {
            lock (_sync)
            {
                _attached.Remove(accumulator);
                IndexByExtension();
            }
        }

        public void Stop()
        {
            _cancel.Cancel();
        }

        public void Dispose()
        {
            _cancel.Dispose();
        }

        private void IndexByExtension()
        {
            var byExtension = new Dictionary<string, SmartScannerAccumulator>(StringComparer.OrdinalIgnoreCase);
            foreach (var accumulator in _attached)
            {
                foreach (var extension in accumulator.FilterFileExtension.Extensions)
                {
                    if (!byExtension.ContainsKey(extension)) { byExtension.Add(extension, accumulator); }
                }
            }

            AccumulatorsByExtension = byExtension;
        }
    }
}
