using System;
using VALSAFEN.Contracts.CentralManagement.DataContracts;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// What became of collecting what the recovery data name in one snapshot run.
    /// Reporting is the caller's, so the one report can carry what each step measured.
    /// </summary>
    public class MigrationCollectionResult
    {
        /// <summary>
        /// Built only through the static factories, so each outcome carries only the fields that
        /// mean something for it.
        /// </summary>
        MigrationCollectionResult(
            MigrationCollectionOutcome outcome,
            MigrationDiffSummary summary,
            MigrationRecoveryState? sourceState,
            DateTime? sourceRefreshedUtc,
            TimeSpan? walkDuration,
            string error)
        {
            Outcome = outcome;
            Summary = summary;
            SourceState = sourceState;
            SourceRefreshedUtc = sourceRefreshedUtc;
            WalkDuration = walkDuration;
            Error = error;
        }

        public MigrationCollectionOutcome Outcome { get; private set; }
        public MigrationDiffSummary Summary { get; private set; }

        // These name the data the snapshot was or would have been taken from.
        public MigrationRecoveryState? SourceState { get; private set; }
        public DateTime? SourceRefreshedUtc { get; private set; }

        public TimeSpan? WalkDuration { get; private set; }
        public string Error { get; private set; }

        public static MigrationCollectionResult SnapshotOff()
        {
            return new MigrationCollectionResult(MigrationCollectionOutcome.SnapshotOff, null, null, null, null, null);
        }

        public static MigrationCollectionResult KeyMissing()
        {
            return new MigrationCollectionResult(MigrationCollectionOutcome.KeyMissing, null, null, null, null, null);
        }

        public static MigrationCollectionResult StillGood()
        {
            return new MigrationCollectionResult(MigrationCollectionOutcome.StillGood, null, null, null, null, null);
        }

        /// <summary>
        /// Carries the source's state and refresh time so the report can say why the recovery data
        /// were not usable.
        /// </summary>
        public static MigrationCollectionResult RecoveryDataUnavailable(MigrationRecoverySource source)
        {
            return new MigrationCollectionResult(
                MigrationCollectionOutcome.RecoveryDataUnavailable, null,
                source.State, source.RefreshedUtc, null, null);
        }

        /// <summary>
        /// The source fields are copied from the summary, so the summary must be non-null.
        /// </summary>
        public static MigrationCollectionResult Collected(MigrationDiffSummary summary, TimeSpan walkDuration)
        {
            return new MigrationCollectionResult(
                MigrationCollectionOutcome.Collected, summary,
                summary.SourceState, summary.SourceRefreshedUtc, walkDuration, null);
        }

        /// <summary>
        /// No summary is kept, but the walk time is, so the report still shows how long it ran
        /// before giving way.
        /// </summary>
        public static MigrationCollectionResult Interrupted(MigrationRecoverySource source, TimeSpan walkDuration)
        {
            return new MigrationCollectionResult(
                MigrationCollectionOutcome.Interrupted, null,
                source.State, source.RefreshedUtc, walkDuration,
                "The walk gave way to something else on the machine before it finished");
        }

        public static MigrationCollectionResult Failed(string error)
        {
            return new MigrationCollectionResult(MigrationCollectionOutcome.Failed, null, null, null, null, error);
        }
    }

    /// <summary>
    /// Everything a run measured while carrying the artifact, collected or not, so a pass
    /// that ends before there is one still says how long the walk took.
    /// </summary>
    public class MigrationSnapshotReport
    {
        /// <summary>
        /// What was collected, or why there was nothing to collect. Left as nothing where
        /// the run ended somewhere no collection was attempted.
        /// </summary>
        public MigrationCollectionResult Collection { get; set; }

        public MigrationSendResult Send { get; set; }

        /// <summary>
        /// True where the server gave the system to no plan, so there is nobody to report to.
        /// </summary>
        public bool NotInPlan { get; set; }

        /// <summary>
        /// What stopped the run before there was anything to collect or send.
        /// </summary>
        public string Failure { get; set; }

        public bool Reportable { get { return !NotInPlan; } }

        /// <summary>
        /// A run-level failure outranks everything; next any send outcome that maps to an event
        /// wins, and only otherwise does the collection decide.
        /// </summary>
        public MigrationSnapshotEventType Outcome
        {
            get
            {
                if (Failure != null) return MigrationSnapshotEventType.Failed;

                MigrationSnapshotEventType? sent = SendOutcome();
                return sent ?? CollectionOutcome();
            }
        }

        /// <summary>
        /// True where the collection found the snapshot still good, so none was taken.
        /// </summary>
        public bool SnapshotSkippedForToday
        {
            get { return Collection != null && Collection.Outcome == MigrationCollectionOutcome.StillGood; }
        }

        public int? KnownFileCount { get { return Collection?.Summary?.KnownFileCount; } }
        public int? PresentFileCount { get { return Collection?.Summary?.PresentFileCount; } }
        public int? SkippedFileCount { get { return Collection?.Summary?.SkippedFileCount; } }
        public string SnapshotFormat { get { return Collection?.Summary?.Format; } }
        public DateTime? SourceLatestBackup { get { return Collection?.Summary?.SourceLatestBackup; } }
        public DateTime? SourceRefreshedUtc { get { return Collection?.SourceRefreshedUtc; } }
        public string SourceState { get { return Collection?.SourceState?.ToString(); } }
        public TimeSpan? WalkDuration { get { return Collection?.WalkDuration; } }
        public TimeSpan? PackDuration { get { return Send?.PackDuration; } }
        public TimeSpan? SendDuration { get { return Send?.SendDuration; } }
        public long? ArtifactSize { get { return Send?.PackedSize; } }
        /// <summary>
        /// The run's own failure comes first, then the send's error, then the collection's.
        /// </summary>
        public string Summary { get { return Failure ?? Send?.Error ?? Collection?.Error; } }

        MigrationSnapshotEventType? SendOutcome()
        {
            if (Send == null) return null;

            switch (Send.Outcome)
            {
                case MigrationSendOutcome.Sent:     return MigrationSnapshotEventType.Sent;
                case MigrationSendOutcome.TooLarge: return MigrationSnapshotEventType.TooLarge;
                case MigrationSendOutcome.NoKey:    return MigrationSnapshotEventType.NoKey;
                // Refused or failed sends still report as Collected, since the snapshot was taken
                // even though it did not arrive.
                case MigrationSendOutcome.Refused:
                case MigrationSendOutcome.Failed:   return MigrationSnapshotEventType.Collected;
                // Outcomes with no event of their own, such as NothingToSend, AlreadySettled and
                // GaveWay, fall back to the collection's outcome.
                default:                            return null;
            }
        }

        MigrationSnapshotEventType CollectionOutcome()
        {
            // No collection attempted reads as None rather than a failure.
            if (Collection == null) return MigrationSnapshotEventType.None;

            switch (Collection.Outcome)
            {
                case MigrationCollectionOutcome.SnapshotOff:            return MigrationSnapshotEventType.SnapshotOff;
                case MigrationCollectionOutcome.KeyMissing:             return MigrationSnapshotEventType.NoKey;
                case MigrationCollectionOutcome.RecoveryDataUnavailable:return MigrationSnapshotEventType.RecoveryOutdated;
                case MigrationCollectionOutcome.Interrupted:            return MigrationSnapshotEventType.Interrupted;
                case MigrationCollectionOutcome.Failed:                 return MigrationSnapshotEventType.Failed;
                case MigrationCollectionOutcome.Collected:              return MigrationSnapshotEventType.Collected;
                default:                                                return MigrationSnapshotEventType.None;
            }
        }
    }
}
