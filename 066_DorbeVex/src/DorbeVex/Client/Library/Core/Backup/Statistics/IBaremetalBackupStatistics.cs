using System;
using DorbeVex.Client.Library.Core.Backup.Statistics;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Core.Backup.Statistics
{
    /// <summary>
    /// Statistics for a baremetal run.
    /// </summary>
    public interface IBaremetalBackupStatistics : IBackupStatistics, IDisposable
    {
        /// <summary>
        /// Settable so the size from an earlier run can be used for comparison.
        /// </summary>
        long LastBackupSize { get; set; }

        /// <summary>
        /// true, skip upload to cloud and just prepare upload package. 
        /// upload process timeout from notify block metadata (block builder).
        /// baremetal run only
        /// </summary>
        bool SkipUploadToCloud { get; set; }
    }
}
