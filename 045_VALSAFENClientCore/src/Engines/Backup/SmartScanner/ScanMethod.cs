using System;
using System.Collections.Generic;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    /// <summary>
    /// A way to scan a volume. Scan stores the accumulators by extension for ScanImpl, so one
    /// instance should not run two scans at once.
    /// </summary>
    public abstract class ScanMethod : Logged
    {
        protected Dictionary<string, SmartScannerAccumulator> AccumulatorsByExtension { get; private set; }

        protected abstract void ScanImpl(VolumeScanSession session);

        /// <summary>
        /// Each extension goes to the first accumulator that names it.
        /// </summary>
        public void Scan(VolumeScanSession session, IEnumerable<SmartScannerAccumulator> accumulators)
        {
            Guard.AgainstNull(session, "session");
            Guard.AgainstNull(accumulators, "accumulators");

            var byExtension = new Dictionary<string, SmartScannerAccumulator>(StringComparer.OrdinalIgnoreCase);
            foreach (var accumulator in accumulators)
            {
                foreach (var extension in accumulator.FilterFileExtension.Extensions)
                {
                    if (!byExtension.ContainsKey(extension)) { byExtension.Add(extension, accumulator); }
                }
            }

            AccumulatorsByExtension = byExtension;
            ScanImpl(session);
        }
    }
}
