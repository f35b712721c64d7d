/*
 * Declares a disposable contract that runs backup and retention on a bare-metal storage unit,
 * reports its last folder's path and size, exposes a log and updates an engine.
 */
using Operations.Logger;
using JalleroStorageUnit = VALSAFEN.Client.Core.Engines.Backup.BareMetal.BareMetalStorageUnit;


namespace DorbeVex.Client.Library.Core.Jallero
{
    public interface IJalleroStorageManager : System.IDisposable
    {
        void RunBackup(JalleroStorageUnit storageUnit);
        void RunRetention(JalleroStorageUnit storageUnit, int deleteVersionsOlderThanDays, bool autoConsolidateIncrementals);
        string GetLastFolderPath(JalleroStorageUnit jalleroStorageUnit);
        long GetLastFolderSize(JalleroStorageUnit jalleroStorageUnit);
        ILog Log { get; }

        void UpdateEngine();
    }
}
