using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Plugins.Uploader.EllaRix.Transfer
{
    /// <summary>
    /// Creates the EVSATO packages of one session.
    /// </summary>
    public sealed class CloudPackageFactory : ICloudPackageFactory
    {
        public CloudPackageFactory(IBackupSession session)
        {
            Session = Guard.AgainstNull(session, nameof(session));
        }

        public IBackupSession Session { get; }

        public ICloudPackage New(IReadOnlyCollection<DataUnit> units)
        {
            return new CloudPackage(units, Session);
        }

        public void Dispose()
        {
        }
    }
}
