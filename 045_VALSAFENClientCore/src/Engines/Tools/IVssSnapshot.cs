/*
 * Disposable shadow-copy snapshot helper. Create snapshots a backup set under a Windows user
 * context and honors cancellation. The other members then map data units to their snapshot paths,
 * either singly or as a collection, and one ConvertUnit overload takes an explicit snapshot path.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.Client.Library.Core.Impersonation;

namespace VALSAFEN.Client.Core.Engines.Tools
{
    public interface IVssSnapshot : IDisposable
    {
        void Create(IReadOnlyCollection<DataUnit> backupset, IWindowsUserContext impersonation, ICancellation cancellation);

        string GetSnapshotPath(DataUnit dataUnit);

        IReadOnlyCollection<DataUnit> ConvertUnits(IReadOnlyCollection<DataUnit> sourceUnits);

        DataUnit ConvertUnit(DataUnit sourceUnit);

        DataUnit ConvertUnit(DataUnit sourceUnit, string snapshotPath);
    }
}
