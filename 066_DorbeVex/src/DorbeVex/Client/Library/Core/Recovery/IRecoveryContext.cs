/*
 * Describes one recovery run: the account, the target, temp and uncompress directories, totals,
 * option flags, the files to recover, the systems involved and a mapping of recovery roots. The
 * target directory can be changed later through SetRecoveryDirectory, and there is a Cleanup call.
 */
namespace DorbeVex.Client.Library.Core.Recovery
{
    using Caliburn.Micro;
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;
    using DorbeVex.Client.Library.Core.User;
    using System.Collections.Generic;
    using VALSAFEN.Client.Core.AccountManagement.User;

    public interface IRecoveryContext
    {
        Account Account { get; }

        string RecoveryDirectory { get; }

        bool RecoveringToOriginalLocation { get; }

        string TempDirectory { get; }

        string UncompressDirectory { get; }

        long TotalSize { get; }

        int TotalCount { get; }

        bool TurnOffFailOverRecovery { get; }

        bool RecoverAllVersion { get; }

        IEnumerable<DataUnit> GetRecoveryFiles();

        void Cleanup();

        void SetRecoveryDirectory( string recoveryDirectory );

        /// <summary>
        /// The aggregator is Caliburn.Micro's IEventAggregator, a different channel from the
        /// IEventBus held by the recovery session.
        /// </summary>
        IEventAggregator EventAggregator { get; }
        string RecoveryId { get; }

        IReadOnlyList<DataUnit> Systems { get; }
        bool IncludePath { get; }
        /// <summary>
        /// A read-only mapping from one DataUnit to another, so lookups key on DataUnit equality.
        /// </summary>
        IReadOnlyDictionary<DataUnit, DataUnit> RecoveryRoots { get; }
    }
}
