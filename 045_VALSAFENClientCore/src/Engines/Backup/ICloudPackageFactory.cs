/*
 * A disposable, session-bound factory that wraps a collection of data units in a new
 * ICloudPackage.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface ICloudPackageFactory : IDisposable
    {
        IBackupSession Session { get; }

        ICloudPackage New(IReadOnlyCollection<DataUnit> units);
    }
}
