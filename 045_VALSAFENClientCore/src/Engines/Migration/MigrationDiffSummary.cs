/*
 * Immutable record of what a diff artifact covers: the system it was collected on, when and in
 * which format, how many files were known, present or skipped, and the state of the recovery data
 * it was taken from. Every value is set once through the constructor and exposed read-only, and
 * only SkippedFileCount is derived.
 */
using System;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// What a diff artifact covers: which files, what format it is, and how fresh the data it
    /// was collected from is.
    /// </summary>
    public class MigrationDiffSummary
    {
        public MigrationDiffSummary(
            string systemName,
            DateTime collectedUtc,
            string format,
            int knownFileCount,
            int presentFileCount,
            int unreadableFileCount,
            int unreachableFileCount,
            DateTime? sourceLatestBackup,
            string sourceVlistPkMax,
            string sourceDeltaPkMax,
            MigrationRecoveryState sourceState,
            DateTime? sourceRefreshedUtc)
        {
            SystemName = systemName;
            CollectedUtc = collectedUtc;
            Format = format;
            KnownFileCount = knownFileCount;
            PresentFileCount = presentFileCount;
            UnreadableFileCount = unreadableFileCount;
            UnreachableFileCount = unreachableFileCount;
            SourceLatestBackup = sourceLatestBackup;
            SourceVlistPkMax = sourceVlistPkMax;
            SourceDeltaPkMax = sourceDeltaPkMax;
            SourceState = sourceState;
            SourceRefreshedUtc = sourceRefreshedUtc;
        }

        public string SystemName { get; }
        public DateTime CollectedUtc { get; }
        public string Format { get; }

        public int KnownFileCount { get; }
        public int PresentFileCount { get; }
        /// <summary>
        /// Computed on each read rather than stored: 3 unreadable and 2 unreachable give 5 skipped.
        /// The constructor does not check that present and skipped add up to known.
        /// </summary>
        public int SkippedFileCount => UnreadableFileCount + UnreachableFileCount;

        public int UnreadableFileCount { get; }

        public int UnreachableFileCount { get; }

        public DateTime? SourceLatestBackup { get; }
        public string SourceVlistPkMax { get; }
        public string SourceDeltaPkMax { get; }

        /// <summary>
        /// Holds the same MigrationRecoveryState values that MigrationRecoverySource carries;
        /// SourceRefreshedUtc may be null, as for a source never refreshed.
        /// </summary>
        public MigrationRecoveryState SourceState { get; }
        public DateTime? SourceRefreshedUtc { get; }
    }
}
