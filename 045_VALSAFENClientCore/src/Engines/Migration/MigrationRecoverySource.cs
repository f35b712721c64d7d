/*
 * Immutable pairing of a recovery-data state with its last refresh moment, built only through the
 * four named factories. NeverRefreshed always carries no moment, and the others keep whatever
 * moment they are given.
 */
using System;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// The state of the recovery data a collection takes the file list from.
    /// </summary>
    public class MigrationRecoverySource
    {
        private MigrationRecoverySource(MigrationRecoveryState state, DateTime? refreshedUtc)
        {
            State = state;
            RefreshedUtc = refreshedUtc;
        }

        public MigrationRecoveryState State { get; }
        public DateTime? RefreshedUtc { get; }

        /// <summary>
        /// Only AlreadyFresh allows collection; Busy, NeverRefreshed and TooOld all refuse it.
        /// </summary>
        public bool MayCollect => State == MigrationRecoveryState.AlreadyFresh;

        public static MigrationRecoverySource Fresh(DateTime? refreshedUtc) =>
            new MigrationRecoverySource(MigrationRecoveryState.AlreadyFresh, refreshedUtc);

        public static MigrationRecoverySource Busy(DateTime? refreshedUtc) =>
            new MigrationRecoverySource(MigrationRecoveryState.Busy, refreshedUtc);

        public static MigrationRecoverySource NeverRefreshed() =>
            new MigrationRecoverySource(MigrationRecoveryState.NeverRefreshed, null);

        public static MigrationRecoverySource TooOld(DateTime? refreshedUtc) =>
            new MigrationRecoverySource(MigrationRecoveryState.TooOld, refreshedUtc);
    }
}
