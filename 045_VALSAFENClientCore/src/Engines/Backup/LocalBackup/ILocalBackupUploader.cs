namespace VALSAFEN.Client.Core.Engines.Backup.LocalBackup
{
    /// <summary>
    /// Provides access to LocalBackupServer and GUI locking by online worker.
    /// </summary>
    public interface ILocalBackupUploader
    {
        /// <summary>
        /// All locked dataunits.
        /// </summary>
        /// <returns></returns>
        System.Collections.Generic.IEnumerable<VALSAFEN.Client.Core.Engines.Domain.DataUnit> GetLockedDataUnits();

        /// <summary>
        /// Let Uploader protect local archive endpont from GUI deletion after file/s been locally backuped.
        /// Upon completion, Uploader will remove protection for dataunit/s and delete archive/s.
        /// </summary>
        /// <param name="dataUnit">unit to protect</param>
        /// <param name="checkLock">check lock flow should be processed: if file does not have valid local copy then throw exception</param>
        void Protect(VALSAFEN.Client.Core.Engines.Domain.DataUnit dataUnit, bool checkLock);

        /// <summary>
        /// Let Uploader protect local endpoints in <paramref name="dataUnits"/> from GUI deletion after file/s been locally backuped.
        /// Upon completion, Uploader will remove protection for dataunit/s and delete archive/s.
        /// </summary>
        /// <param name="dataUnits">units to protect</param>
        /// <param name="checkLock">check lock flow should be processed: if file does not have valid local copy then throw exception</param>
        void Protect(System.Collections.Generic.IEnumerable<VALSAFEN.Client.Core.Engines.Domain.DataUnit> dataUnits, bool checkLock);

        /// <summary>
        /// If there is leftover dataunits that not processed by LocalBackupServer and/or not uploaded by uploader - this let you keep them until next upload session.
        /// </summary>
        void Complete();
    }
}
