using Caliburn.Micro;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Domain;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Holds information regarding recovery session.
    /// </summary>
    public interface IRecoveryContext
    {
        Account Account { get; }
        IEventAggregator EventAggregator { get; }
        string RecoveryDirectory { get; }

        // Specified either before Recover operation or within it depending on RecoveryMode
        bool RecoveringToOriginalLocation { get; }
        /// <summary>
        /// Working folders used during recovery; Cleanup removes what they hold.
        /// </summary>
        string TempDirectory { get; }
        string UncompressDirectory { get; }
        string RecoveryId { get; }
        /// <summary>
        /// The root units being recovered.
        /// </summary>
        IReadOnlyList<DataUnit> Systems { get; }
        long TotalSize { get; }
        int TotalCount { get; }
        /// <summary>
        /// When true no fallback source is tried after a failure.
        /// </summary>
        bool TurnOffFailOverRecovery { get; }
        bool RecoverAllVersion { get; }
        bool IncludePath { get; }
        /// <summary>
        /// Last Recovered backup with it's child unit, keys in dictionary - backup root unit. This roots that was selected in TreeView.
        /// </summary>
        IReadOnlyDictionary<DataUnit, DataUnit> RecoveryRoots { get; }

        /// <summary>
        /// Units to recover, drawn from the selected roots.
        /// </summary>
        IEnumerable<DataUnit> GetRecoveryFiles();

        void Cleanup();

        /// <summary>
        /// Changes the target after the context is made; RecoveringToOriginalLocation may change
        /// with it.
        /// </summary>
        void SetRecoveryDirectory(string recoveryDirectory);
    }
}
