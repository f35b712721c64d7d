/*
 * Holds what happened when a run tried to pack and send the artifact: an outcome plus size,
 * timings and an error, each left null where that step was never reached. Only the static
 * factories can build one, and MigrationSnapshotReport reads it to pick the run's event type and
 * its timings.
 */
using System;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// What happened when a run carried the artifact, whether or not there was one.
    /// </summary>
    public class MigrationSendResult
    {
        MigrationSendResult(
            MigrationSendOutcome outcome,
            long? packedSize,
            TimeSpan? packDuration,
            TimeSpan? sendDuration,
            string error)
        {
            Outcome = outcome;
            PackedSize = packedSize;
            PackDuration = packDuration;
            SendDuration = sendDuration;
            Error = error;
        }

        public MigrationSendOutcome Outcome { get; private set; }

        /// <summary>
        /// Set by Sent, TooLarge and Refused, since only those follow a finished pack; null for
        /// every other outcome.
        /// </summary>
        public long? PackedSize { get; private set; }
        public TimeSpan? PackDuration { get; private set; }

        /// <summary>
        /// Only Sent fills this.
        /// </summary>
        public TimeSpan? SendDuration { get; private set; }
        /// <summary>
        /// The report's Summary uses this only when the report has no Failure of its own.
        /// </summary>
        public string Error { get; private set; }

        public bool WasSent { get { return Outcome == MigrationSendOutcome.Sent; } }

        public static MigrationSendResult NothingToSend()
        {
            return new MigrationSendResult(MigrationSendOutcome.NothingToSend, null, null, null, null);
        }

        public static MigrationSendResult AlreadySettled()
        {
            return new MigrationSendResult(MigrationSendOutcome.AlreadySettled, null, null, null, null);
        }

        public static MigrationSendResult NoKey()
        {
            return new MigrationSendResult(MigrationSendOutcome.NoKey, null, null, null, null);
        }

        public static MigrationSendResult Sent(long packedSize, TimeSpan packDuration, TimeSpan sendDuration)
        {
            return new MigrationSendResult(
                MigrationSendOutcome.Sent, packedSize, packDuration, sendDuration, null);
        }

        /// <summary>
        /// For example, TooLarge(5000, 4096, t) gives "The artifact is 5000 byte(s), over the 4096
        /// byte ceiling", with no send duration.
        /// </summary>
        public static MigrationSendResult TooLarge(long packedSize, long maxContentLength, TimeSpan packDuration)
        {
            return new MigrationSendResult(
                MigrationSendOutcome.TooLarge, packedSize, packDuration, null,
                string.Format("The artifact is {0} byte(s), over the {1} byte ceiling",
                    packedSize, maxContentLength));
        }

        /// <summary>
        /// The report turns both Refused and Failed into the Collected event.
        /// </summary>
        public static MigrationSendResult Refused(long packedSize, TimeSpan packDuration, string reason)
        {
            return new MigrationSendResult(MigrationSendOutcome.Refused, packedSize, packDuration, null, reason);
        }

        public static MigrationSendResult Failed(string error)
        {
            return new MigrationSendResult(MigrationSendOutcome.Failed, null, null, null, error);
        }

        /// <summary>
        /// NothingToSend, AlreadySettled and GaveWay have no case in the report's mapping, so the
        /// report falls back to the collection's outcome.
        /// </summary>
        public static MigrationSendResult GaveWay()
        {
            return new MigrationSendResult(MigrationSendOutcome.GaveWay, null, null, null, null);
        }
    }
}
