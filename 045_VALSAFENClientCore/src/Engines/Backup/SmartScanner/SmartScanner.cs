using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner.ScanMethods;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    /// <summary>
    /// Runs the smart scan on a background task: each fixed NTFS volume is read through its file
    /// table, and the files found go to the accumulators of the settings. ScanStart returns once
    /// the scan runs; IsScanning tells when it has ended.
    /// </summary>
    public class SmartScanner : Logged
    {
        private readonly object _sync = new object();
        private CancellationTokenSource _cancel;
        private Task _scanTask = Task.FromResult(0);
        private volatile bool _isScanning;

        public SmartScanner(SmartScannerSettings settings)
        {
            SmartScannerSettings = Guard.AgainstNull(settings, "settings");
        }

        public SmartScannerSettings SmartScannerSettings { get; }

        public bool IsScanning => _isScanning;

        public Task ScanStart()
        {
            lock (_sync)
            {
                if (!_isScanning)
                {
                    _isScanning = true;
                    _cancel = new CancellationTokenSource();
                    var token = _cancel.Token;
                    _scanTask = Task.Factory.StartNew(() => Scan(token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                }
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// Cancels a running scan; the task ends when the scan has stopped.
        /// </summary>
        public Task ScanStop()
        {
            lock (_sync)
            {
                _cancel?.Cancel();
                return _scanTask.ContinueWith(_ => { });
            }
        }

        private void Scan(CancellationToken token)
        {
            var scanned = new List<DataUnit>();
            try
            {
                SmartScannerSettings.Clear();
                var accumulators = SmartScannerSettings.Accumulators().Where(a => a.Enabled).ToArray();
                var filter = SmartScannerSettings.CombinedExtensionsFilter();
                foreach (var volume in VolumeHelper.FixedVolumes())
                {
                    token.ThrowIfCancellationRequested();
                    if (!string.Equals(volume.Format, "NTFS", StringComparison.OrdinalIgnoreCase))
                    {
                        Log.Info("Volume {0} ({1}) is not scanned: not NTFS.", volume.Name, volume.Format);
                        continue;
                    }

                    var inclusions = SmartScannerSettings.InclusionsFor(volume);
                    if (inclusions.Length == 0) { continue; }

                    var session = new VolumeScanSession(volume, inclusions, SmartScannerSettings.ExclusionsFor(volume), filter,
                        SmartScannerSettings.FolderNamesToExclude, token);
                    new NtfsScanMethod().Scan(session, accumulators);
                    scanned.Add(volume);
                }

                foreach (var file in SmartScannerSettings.ExcludeFiles)
                {
                    SmartScannerSettings.ExcludeFromResults(file);
                }
            }
            catch (TerminateScanningException) { Log.Info("Scanning cancelled."); }
            catch (OperationCanceledException) { Log.Info("Scanning cancelled."); }
            catch (Exception ex) { Log.Error(ex, "Scanning failed."); }
            finally
            {
                SmartScannerSettings.Volumes = scanned.ToArray();
                _isScanning = false;
            }
        }
    }
}
