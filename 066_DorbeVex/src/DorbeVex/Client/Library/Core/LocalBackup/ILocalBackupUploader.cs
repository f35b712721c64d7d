/*
 * Protects DataUnits through local backup one at a time or in bulk, with an optional lock check,
 * reports the units found locked and has a Complete call.
 */
namespace DorbeVex.Client.Library.Core.LocalBackup
{
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;
    using System.Collections.Generic;

    public interface ILocalBackupUploader
    {
        IEnumerable<DataUnit> GetLockedDataUnits();

        void Protect( DataUnit dataUnit, bool checkLock );

        void Protect( IEnumerable<DataUnit> dataUnits, bool checkLock );

        void Complete();
    }
}
