using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using VALSAFEN.Client.Core.Engines.Migration;
using VALSAFEN.Client.Core.Engines.Tools;
using Operations;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// Collects the migration diff artifact: every file the source is recorded as backing up
    /// (through one <see cref="IMigrationDiffSource"/>), tested against the machine's own
    /// filesystem, the answers packed into one artifact together with what the source reported
    /// about itself and how recovery data stood.
    ///
    /// <para>Nothing here decides where the artifact belongs: the caller passes the path.</para>
    /// </summary>
    public class MigrationDiffCollector : Logged
    {
        /// <summary>
        /// Longest the collection goes without asking whether it may keep working.
        /// </summary>
        private static readonly TimeSpan LongestUncheckedStretch = TimeSpan.FromSeconds(5);

        /// <summary>
        /// How many files go between asking whether the run should go on at all.
        /// </summary>
        private const int RowsBetweenChecks = 512;

        public MigrationDiffCollector(IMigrationDiffSource files, IFileFacts fileFacts, Func<bool> mayKeepWorking = null, MigrationArtifactPackager packager = null, Func<DateTime?> lastBackupUtc = null, Func<string, bool> isRootReadable = null)
        {
            _files = Guard.AgainstNull(files, nameof(files));
            _fileFacts = Guard.AgainstNull(fileFacts, nameof(fileFacts));
            // With no callback the collection never gives way on its own.
            _mayKeepWorking = mayKeepWorking ?? (() => true);
            _packager = packager ?? new MigrationArtifactPackager();
            _isRootReadable = isRootReadable;
            _lastBackupUtc = lastBackupUtc ?? (() => null);
        }

        /// <summary>
        /// Packs the artifact at <paramref name="artifactPath"/>, sealed to <paramref name="key"/>.
        /// Returns null when the collection gave way or the artifact was not put in place.
        /// </summary>
        /// <param name="systemName">The backup system whose files are compared.</param>
        /// <param name="recovery">How recovery data stood.</param>
        public MigrationDiffSummary Collect(string systemName, string artifactPath, MigrationRecoverySource recovery, MigrationKey key)
        {
            Guard.AgainstNullOrEmpty(systemName, nameof(systemName));
            Guard.AgainstNullOrEmpty(artifactPath, nameof(artifactPath));
            Guard.AgainstNull(recovery, nameof(recovery));
            Guard.AgainstNull(key, nameof(key));

            using(var op = this.Operation())
            {
                // Taken once, so a fill that runs again still reports the time the collection
                // began.
                var collectedUtc = DateTime.UtcNow;

                var knownCount = 0;
                var presentCount = 0;
                var unreadableCount = 0;
                var unreachableCount = 0;

                //  Keyed with PathKeyNormalizer.KeyComparer, so the way a root is spelled does not
                //  split its count.
                var unreachableByRoot = new Dictionary<string, int>(PathKeyNormalizer.KeyComparer);

                MigrationDiffSummary summary = null;

                //  The counts are reset at the start of every fill, so they are those of the last
                //  one. The source's maxima are read only after the files have been inspected.
                var packedLength = _packager.PackAsWritten(artifactPath, key, newDocument =>
                {
                    knownCount = 0;
                    presentCount = 0;
                    unreadableCount = 0;
                    unreachableCount = 0;
                    unreachableByRoot.Clear();

                    var roots = new FileSystemRoots(_isRootReadable);

                    using(var writer = newDocument(MigrationDiffLocation.DiffDocumentName))
                    {
                        writer.WriteLine(_files.RowHeader);

                        //  Measured from when the question was last asked, not when the collection began.
                        var sinceLastCheck = Stopwatch.StartNew();

                        foreach(var known in _files.Enumerate(systemName))
                        {
                            ++knownCount;

                            // The check runs on every 512th file, or sooner once five seconds have
                            // passed since the last one.
                            if(knownCount % RowsBetweenChecks == 0 || sinceLastCheck.Elapsed >= LongestUncheckedStretch)
                            {
                                sinceLastCheck.Restart();

                                if(!_mayKeepWorking())
                                {
                                    op.Info("Gave way after {0} of the files this machine has backed up; the migration diff is collected from the start next time", knownCount);

                                    //  The packager discards what was written so far.
                                    return false;
                                }
                            }

                            //  Checked before the file itself is asked about, so an unusable drive
                            //  or share is not asked file by file.
                            if(!roots.AreUsable(known.Path))
                            {
                                ++unreachableCount;

                                CountUnder(unreachableByRoot, known.Path);
                                WriteUnanswered(writer, known);

                                continue;
                            }

                            var answer = _fileFacts.Read(known.Path, out var sizeBytes, out var modifiedUtc);

                            switch(answer)
                            {
                                case FileFactsAnswer.Unreadable:

                                    //  Not 0: nothing in what was learnt says whether the file is there.
                                    ++unreadableCount;
                                    WriteUnanswered(writer, known);
                                    break;

                                case FileFactsAnswer.Present:

                                    ++presentCount;

                                    // A row is the identity's columns, then the size, then the
                                    // time in whole epoch seconds: a file of 1024 bytes changed at
                                    // 1970-01-01T00:01:00Z gives "...,1024,60".
                                    writer.WriteLine(string.Join(",", known.Identity, sizeBytes.ToString(CultureInfo.InvariantCulture), MigrationCsv.ToEpochSeconds(modifiedUtc)));
                                    break;
                            }
                        }
                    }

                    // The maxima are read after the walk, so they are at least as recent as the
                    // rows written above.
                    var maxima = _files.Maxima();

                    // Built inside the fill, so it is set even if the replacement is then
                    // declined; packedLength tells the two cases apart.
                    summary = new MigrationDiffSummary(systemName, collectedUtc, _files.Format, knownCount, presentCount, unreadableCount, unreachableCount, _lastBackupUtc(), maxima.VlistPkMax, maxima.DeltaPkMax, recovery.State, recovery.RefreshedUtc);

                    using(var writer = newDocument(MigrationDiffLocation.InfoDocumentName))
                    {
                        WriteInfo(writer, summary);
                    }

                    return true;

                    //  The record of the key the previous artifact was sealed under goes before this
                    //  one takes its place; when it cannot, the previous artifact stays.
                }, () => MigrationArtifactSeal.Forget(artifactPath));

                //  The collection gave way.
                if(summary == null)
                {
                    return null;
                }

                //  Nothing is replaced: what is on the machine is still what was collected before.
                if(packedLength == null)
                {
                    op.Warn("The record of the artifact's key could not be cleared, so what was already collected keeps its place; nothing new is written.");

                    return null;
                }

                //  The artifact is in place, so the key it was sealed under is recorded beside it.
                MigrationArtifactSeal.Write(artifactPath, key.KeyId);

                op.Info(
                    "Migration diff for {0} from {1}: {2} of {3} known files are still on the machine, {4} could not be looked at ({5} refused on their own, {6} on a drive or share that did not answer)",
                    systemName, _files.Format, presentCount, knownCount, summary.SkippedFileCount, unreadableCount, unreachableCount);

                if(unreachableByRoot.Count > 0)
                {
                    op.Info("Drives and shares that did not answer: {0}", string.Join(", ", System.Linq.Enumerable.Select(System.Linq.Enumerable.OrderBy(unreachableByRoot, pair => pair.Key, PathKeyNormalizer.KeyComparer), pair => string.Format(CultureInfo.InvariantCulture, "[{0}] {1} file(s)", pair.Key, pair.Value))));
                }

                return summary;
            }
        }

        /// <summary>
        /// A known file's row: its identity and <see cref="MigrationCsv.NoFacts"/> for both the
        /// length and the time, since there is no negative length or time.
        /// </summary>
        private static void WriteUnanswered(TextWriter writer, MigrationKnownFile known)
        {
            // Two "-1" columns mark a file nothing was learnt about, whatever the reason.
            writer.WriteLine(string.Join(",", known.Identity, MigrationCsv.NoFacts, MigrationCsv.NoFacts));
        }

        private static void CountUnder(IDictionary<string, int> byRoot, string path)
        {
            var root = FileSystemRoots.RootOf(path);

            if(root == null)
            {
                return;
            }

            // A missing root starts at 0, so the first file under a root stores 1.
            byRoot.TryGetValue(root, out var count);

            byRoot[root] = count + 1;
        }
        /// <summary>
        /// The column order here must match the values written in WriteInfo.
        /// </summary>
        private const string InfoHeader =
            "systemName,collectedUtc,format,knownFileCount,presentFileCount,skippedFileCount,sourceLatestBackup,vlistpkMax,deltapkMax,sourceRefreshedUtc,sourceState,unreadableFileCount,unreachableFileCount";

        private static void WriteInfo(TextWriter writer, MigrationDiffSummary summary)
        {
            writer.WriteLine(InfoHeader);

            writer.WriteLine(string.Join(",",
                MigrationCsv.Escape(summary.SystemName),
                MigrationCsv.ToEpochSeconds(summary.CollectedUtc),
                summary.Format,
                summary.KnownFileCount.ToString(CultureInfo.InvariantCulture),
                summary.PresentFileCount.ToString(CultureInfo.InvariantCulture),
                summary.SkippedFileCount.ToString(CultureInfo.InvariantCulture),
                summary.SourceLatestBackup.HasValue ? MigrationCsv.ToEpochSeconds(summary.SourceLatestBackup.Value) : string.Empty,
                summary.SourceVlistPkMax ?? string.Empty,
                summary.SourceDeltaPkMax ?? string.Empty,
                summary.SourceRefreshedUtc.HasValue ? MigrationCsv.ToEpochSeconds(summary.SourceRefreshedUtc.Value) : string.Empty,
                Token(summary.SourceState),
                summary.UnreadableFileCount.ToString(CultureInfo.InvariantCulture),
                summary.UnreachableFileCount.ToString(CultureInfo.InvariantCulture)));
        }

        private static string Token(MigrationRecoveryState state)
        {
            switch(state)
            {
                case MigrationRecoveryState.AlreadyFresh:
                    return "already-fresh";

                case MigrationRecoveryState.NeverRefreshed:
                    return "never-refreshed";

                case MigrationRecoveryState.TooOld:
                    return "too-old";

                default:
                    return state.ToString().ToLowerInvariant();
            }
        }

        private readonly IMigrationDiffSource _files;
        private readonly IFileFacts           _fileFacts;
        private readonly Func<bool>            _mayKeepWorking;
        private readonly MigrationArtifactPackager _packager;
        private readonly Func<DateTime?>       _lastBackupUtc;
        private readonly Func<string, bool>    _isRootReadable;
    }
}
