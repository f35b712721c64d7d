using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using IDatabase = VALSAFEN.Client.Core.DB.IDatabase;
using Account = VALSAFEN.Client.Core.AccountManagement.User.Account;
using Database = VALSAFEN.Client.Core.DB.Database;
using LastBackupDateRepository = VALSAFEN.Client.Core.DB.Repositories.LastBackupDateRepository;
using NetworkConnectionRepository = VALSAFEN.Client.Core.DB.Repositories.NetworkConnectionRepository;
using SqliteDatabaseAdapter = VALSAFEN.Client.Core.DB.SqliteDatabaseAdapter;
using SqliteDatabaseFactory = VALSAFEN.Client.Core.DB.SqliteDatabaseFactory;
using WindowsUserContext = DorbeVex.Client.Library.Core.Impersonation.WindowsUserContext;
using IWindowsUserContext = DorbeVex.Client.Library.Core.Impersonation.IWindowsUserContext;
using Operations;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// Decides whether to collect a diff for an account and, when it should, does it.
    /// </summary>
    /// <remarks>
    /// The "still good" test takes the later of the marker's collection time (which records even a
    /// pass that wrote nothing) and the artifact's own modify date (the last pass that found
    /// something), and requires it to be inside <see cref="_validFor"/>. A version that ignored the
    /// marker would collect on every pass while a machine had nothing to offer.
    /// </remarks>
    public class MigrationDiffRunner : Logged
    {
        private readonly TimeSpan _validFor;
        private readonly IFileFacts _fileFacts;
        private readonly Func<string, DateTime?> _lastCollectionUtc;
        private readonly Func<Account, MigrationRecoverySource> _recoverySource;
        private readonly Func<Account, string, MigrationRecoverySource, IMigrationDiffSource> _files;
        private readonly Func<Account, string, MigrationRecoverySource, MigrationKey, IMigrationDiffSource, IMigrationShareAccess, MigrationDiffSummary> _collect;
        private readonly Func<Account, MigrationKey> _key;
        private readonly Func<bool> _mayKeepWorking;
        private readonly Func<Account, IMigrationShareAccess> _shareAccess;

        public MigrationDiffRunner(
            TimeSpan? validFor = null,
            IFileFacts fileFacts = null,
            Func<string, DateTime?> lastCollectionUtc = null,
            Func<Account, string, MigrationRecoverySource, MigrationKey, IMigrationDiffSource, IMigrationShareAccess, MigrationDiffSummary> collect = null,
            Func<Account, MigrationKey> key = null,
            Func<bool> mayKeepWorking = null,
            Func<Account, MigrationRecoverySource> recoverySource = null,
            Func<Account, string, MigrationRecoverySource, IMigrationDiffSource> files = null,
            Func<Account, IMigrationShareAccess> shareAccess = null)
        {
            // Each argument left null falls back to the real implementation; the delegates exist
            // so a test can replace any one step.
            _files = files ?? FilesFor;
            _shareAccess = shareAccess ?? (account => new MigrationShareAccess(account.Login));
            _key = key ?? (account => account.InfiniscaleServer.GetMigrationKey(
                delegate() { return account.AuthToken; },
                // Refreshes the account's information when the key has to be asked for again.
                delegate() { account.RefreshInformation(false); }));

            // The TTL defaults to the application setting, counted in hours.
            _validFor = validFor ?? TimeSpan.FromHours(ApplicationSettings.MigrationDiffValidHours);
            _mayKeepWorking = mayKeepWorking ?? (() => true);
            _fileFacts = fileFacts ?? new FileSystemFacts();
            _lastCollectionUtc = lastCollectionUtc ?? ReadLastCollectionFromMarker;
            _recoverySource = recoverySource ?? (account => new MigrationRecoveryFreshness().Of(account));
            _collect = collect ?? Collect;
        }

        /// <summary>Collects the diff unless one is already good for this account.</summary>
        public MigrationCollectionResult RunIfDue(Account account, string systemName)
        {
            Guard.AgainstNull(account, "account");
            Guard.AgainstNullOrEmpty(systemName, "systemName");

            using (var operation = this.Operation())
            {
                try
                {
                    // A feature that is off stops the pass before any key is fetched or file read.
                    if (!account.EnabledFeatures.MigrationSnapshot)
                        return MigrationCollectionResult.SnapshotOff();

                    DateTime? lastCollected = LastCollectedUtc(account.Login);
                    // The TTL test comes before the key request, so a pass that is still good
                    // makes no server call.
                    if (IsStillGood(lastCollected))
                    {
                        operation.Info("The snapshot for the account '{0}' was collected at {1:u} and stays good until {2:u}, so nothing is collected on this pass",
                            account.Login, lastCollected.Value, lastCollected.Value + _validFor);
                        return MigrationCollectionResult.StillGood();
                    }

                    // Asking for the key may refresh the account's information through the
                    // callback given in the constructor.
                    MigrationKey key = _key(account);
                    if (key == null)
                    {
                        operation.Warn("No migration key is configured; nothing is collected on this pass.");
                        return MigrationCollectionResult.KeyMissing();
                    }

                    MigrationRecoverySource source = _recoverySource(account);
                    if (source.State == MigrationRecoveryState.Busy)
                    {
                        // One pass reads one source, not a mix of the backup cache and data that is
                        // still arriving.
                        operation.Info("The recovery data is being synchronised, so no migration diff is collected this time");
                        return MigrationCollectionResult.RecoveryDataUnavailable(source);
                    }
                    // A source that may not be collected is not an error here: the pass goes on
                    // and reads the backup cache.
                    if (!source.MayCollect)
                        operation.Info("The recovery data is {0}, so the backup cache is read instead", source.State);

                    IMigrationDiffSource files = _files(account, systemName, source);
                    if (files == null)
                    {
                        operation.Info("Nothing on this machine lists what the account [{0}] has backed up", account.Login);
                        return MigrationCollectionResult.RecoveryDataUnavailable(source);
                    }

                    // The shares are disposed even when the collection throws, so connections
                    // opened for the pass and the NetworkService sign-in are given up.
                    using (IMigrationShareAccess shares = _shareAccess(account))
                    {
                        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
                        MigrationDiffSummary summary = _collect(account, systemName, source, key, files, shares);
                        stopwatch.Stop();

                        // A null summary means the collection stopped before the end, reported as
                        // interrupted with the time spent so far.
                        return summary != null
                            ? MigrationCollectionResult.Collected(summary, stopwatch.Elapsed)
                            : MigrationCollectionResult.Interrupted(source, stopwatch.Elapsed);
                    }
                }
                catch (Exception e)
                {
                    operation.Error(e, "Failed to collect the migration diff");
                    return MigrationCollectionResult.Failed(e.Message);
                }
            }
        }

        /// <summary>Whether a diff collected for <paramref name="login"/> is still inside its TTL.</summary>
        public bool IsDiffStillGood(string login)
        {
            return IsStillGood(LastCollectedUtc(login));
        }

        private bool IsStillGood(DateTime? collectedUtc)
        {
            // The bound is strict: a diff exactly _validFor old is due again. With 24 hours, one
            // collected at 08:00 is still good at 07:59 the next day, not at 08:00.
            return collectedUtc.HasValue && DateTime.UtcNow - collectedUtc.Value < _validFor;
        }

        private DateTime? LastCollectedUtc(string login)
        {
            Guard.AgainstNullOrEmpty(login, "login");

            DateTime? marker = _lastCollectionUtc(login);
            DateTime artifact;
            // When the artifact cannot be read, the marker alone decides, and it may be null too,
            // which makes the pass due.
            if (_fileFacts.Read(MigrationDiffLocation.ArtifactPathFor(login), out long _, out artifact) != FileFactsAnswer.Present)
                return marker;

            // The artifact's modify date only moves when a pass wrote something. The marker is
            // written by every pass that completes, including one that wrote nothing.
            if (!marker.HasValue || artifact > marker.Value)
                return artifact;

            // A marker equal to or later than the artifact wins, so a pass that found nothing
            // still counts as a collection.
            return marker;
        }

        private static DateTime? ReadLastCollectionFromMarker(string login)
        {
            // A marker that is missing or unreadable gives null rather than throwing.
            return MigrationUploadMarker.TryRead(MigrationDiffLocation.ArtifactPathFor(login))?.CollectedUtc;
        }

        private IMigrationDiffSource FilesFor(Account account, string systemName, MigrationRecoverySource source)
        {
            // Opened in both branches because the recovery path also reads it to map drive
            // letters.
            IDatabase protectDb = MigrationProtectDatabase.For(account);

            // The recovery data when it may be collected, with drive letters resolved through the
            // account's map for this system; otherwise the backup cache, with mapped drives
            // resolved to UNC paths. Null when neither is there.
            if (source.MayCollect)
            {
                IDatabase recovery = MigrationRecoveryDatabase.For(account);
                // Drive letters are resolved through the recovery data's map for systemName, with
                // the backup cache as a further source.
                MigrationDriveLetters onThisMachine = MigrationDriveLetters.From(recovery, systemName, protectDb, null);
                return new MigrationFilesFromRecoveryData(recovery, new PathKeyNormalizer(onThisMachine.Resolve));
            }

            if (protectDb != null)
            {
                NetworkManager networkManager = new NetworkManager(null);
                // Mapped drive letters are turned into UNC paths, so the key matches what the
                // service can reach.
                PathKeyNormalizer normalizer = new PathKeyNormalizer(networkManager.GetUncFromMappedPath);
                return new MigrationFilesFromProtectCache(protectDb, normalizer);
            }

            return null;
        }

        private MigrationDiffSummary Collect(Account account, string systemName, MigrationRecoverySource source, MigrationKey key, IMigrationDiffSource files, IMigrationShareAccess shares)
        {
            MigrationDiffCollector collector = NewCollector(account, files, shares);

            return collector.Collect(systemName, MigrationDiffLocation.ArtifactPathFor(account.Login), source, key);
        }

        private MigrationDiffCollector NewCollector(Account account, IMigrationDiffSource files, IMigrationShareAccess shares)
        {
            // Read each time the collector asks, not once when the collector is built.
            DateTime? LastSuccessfulBackupUtc()
            {
                return new LastBackupDateRepository().GetLastBackupDateUtc(account.Login);
            }

            return new MigrationDiffCollector(
                files,
                new FileSystemFacts(),
                _mayKeepWorking,
                lastBackupUtc: LastSuccessfulBackupUtc,
                isRootReadable: shares.IsRootReadable);
        }
    }

    /// <summary>
    /// Makes a UNC share readable for the pass and puts the machine back as it was afterwards.
    /// </summary>
    /// <remarks>
    /// A share the service cannot read is opened with the network credentials the account saved
    /// for it, or, when none are saved as written, with those saved for the same share of the same
    /// machine under another host name.
    /// </remarks>
    public sealed partial class MigrationShareAccess : Logged, IMigrationShareAccess, IDisposable
    {
        /// <summary>A second session under credentials other than the ones it is already using.</summary>
        private const int ErrorSessionCredentialConflict = 1219;

        private const string UncPrefix = @"\\";
        private const char Separator = '\\';

        /// <summary>
        /// Caps the whole name lookup, so a host that does not answer does not hold up the pass
        /// for the resolver's own timeout.
        /// </summary>
        private static readonly TimeSpan NameLookupTimeout = TimeSpan.FromSeconds(3);

        private readonly string _login;
        private readonly Func<string, bool> _canRead;
        private readonly Func<string, IEnumerable<INetworkConnection>> _savedConnections;
        private readonly Func<string, NetworkCredential, INetworkConnection> _newConnection;
        private readonly Func<string, IReadOnlyCollection<IPAddress>> _addressesOf;
        private readonly List<INetworkConnection> _opened = new List<INetworkConnection>();
        private readonly Dictionary<string, IReadOnlyCollection<IPAddress>> _addresses =
            new Dictionary<string, IReadOnlyCollection<IPAddress>>(StringComparer.OrdinalIgnoreCase);

        private IReadOnlyCollection<INetworkConnection> _saved;

        /// <summary>
        /// The NetworkService sign-in taken for the pass, if any; given up on dispose.
        /// </summary>
        private IWindowsUserContext _networkService;

        public MigrationShareAccess(string login, Func<string, bool> canRead = null, Func<string, IEnumerable<INetworkConnection>> savedConnections = null, Func<string, NetworkCredential, INetworkConnection> newConnection = null, Func<string, IReadOnlyCollection<IPAddress>> addressesOf = null)
        {
            _login = Guard.AgainstNullOrEmpty(login, "login");
            _canRead = canRead ?? IsDirectory;
            _savedConnections = savedConnections ?? LoadSavedConnections;
            _newConnection = newConnection ?? ((remoteName, credentials) => NetworkConnection.New(remoteName, credentials));
            _addressesOf = addressesOf ?? LookUp;
        }

        /// <summary>
        /// Whether the share can be read, opening it with saved credentials first when needed.
        /// </summary>
        public bool IsRootReadable(string root)
        {
            Guard.AgainstNullOrEmpty(root, "root");

            // Checked first so that a root the service already reads opens no connection and needs
            // no credentials.
            if (_canRead(root))
                return true;

            if (!PathUtils.IsUnc(root))
            {
                // A drive letter cannot be opened with saved credentials.
                OperationOrLog.Info("The drive [{0}] cannot be read by the service, so the files on it are skipped; a drive letter is not something saved credentials can open", root);
                return false;
            }

            NetworkCredential credentials = SavedCredentialsFor(root);
            if (credentials == null)
            {
                OperationOrLog.Info("The share [{0}] cannot be read by the service and the account [{1}] saved no credentials for it, so the files on it are skipped", root, _login);
                return false;
            }

            if (!Open(root, credentials))
                return false;

            // Checked again after opening: opening can succeed while the share still refuses
            // reads.
            if (_canRead(root))
                return true;

            // Logged as a warning: it is what to look for when files go missing from a snapshot.
            OperationOrLog.Warn("The share [{0}] was opened on the saved credentials of the account [{1}] and still cannot be read, so the files on it are skipped",
                root, _login);
            return false;
        }

        /// <summary>Closes what the pass opened and gives up the NetworkService sign-in.</summary>
        public void Dispose()
        {
            // A close that fails is logged and the rest are still closed.
            foreach (INetworkConnection connection in _opened)
            {
                try { connection.Dispose(); }
                catch (Exception e)
                {
                    OperationOrLog.Warn("Could not close the share [{0}] the migration snapshot opened: {1}", connection.RemoteName, e.Message);
                }
            }
            _opened.Clear();

            // Last, after the shares the pass opened are closed.
            try { (_networkService as IDisposable)?.Dispose(); }
            catch (Exception e)
            {
                OperationOrLog.Warn("Could not give up the NetworkService sign-in the migration snapshot took: {0}", e.Message);
            }
            finally { _networkService = null; }
        }

        private bool Open(string root, NetworkCredential credentials)
        {
            INetworkConnection connection = _newConnection(root, credentials);
            // Added before opening, so Dispose closes it even when opening fails.
            _opened.Add(connection);

            try
            {
                // The sign-in is taken at most once per pass, and only when a share is to be
                // opened.
                LogonAsNetworkServiceIfNeeded();
                connection.Open();
                OperationOrLog.Info("Opened the share [{0}] for the migration snapshot of the account [{1}]", root, _login);
                return true;
            }
            catch (Win32Exception e) when (e.NativeErrorCode == ErrorSessionCredentialConflict)
            {
                // The session already holds a connection to the server under other credentials;
                // that connection is left alone and the files on the share are skipped.
                OperationOrLog.Info("The share [{0}] is already open in this session under other credentials, so the migration snapshot leaves that connection alone and skips what is on the share", root);
                return false;
            }
            catch (Exception e)
            {
                OperationOrLog.Warn("Could not open the share [{0}] for the migration snapshot of the account [{1}], so what is on it is skipped: {2}",
                    root, _login, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Signs in as NetworkService once per pass when the process runs as LocalSystem or as
        /// NetworkService.
        /// </summary>
        private void LogonAsNetworkServiceIfNeeded()
        {
            if (_networkService != null)
                return;

            if (!WindowsUserContext.AmILocalSystem() && !WindowsUserContext.AmINetworkService())
                return;

            _networkService = WindowsUserContext.LogonAsNetworkService();
        }

        /// <summary>
        /// Finds the credentials an account saved for a destination, by what the destination is.
        /// </summary>
        private NetworkCredential SavedCredentialsFor(string root)
        {
            // Copied into a list because it is walked twice, once for an exact match and once for
            // the same machine under another name.
            var saved = new List<INetworkConnection>(Saved());

            foreach (INetworkConnection connection in saved)
            {
                string savedRoot = FileSystemRoots.RootOf(connection.RemoteName);
                // An exact root match wins over any name that only resolves to the same machine.
                if (savedRoot != null && PathKeyNormalizer.KeyComparer.Equals(savedRoot, root))
                    return connection.Credentials;
            }

            // Only a \\server\share root can be matched by host; anything else has no further
            // match.
            if (!SplitShare(root, out string server, out string share))
                return null;

            // Credentials saved for the same share of the same machine under another host name are
            // used as well.
            foreach (INetworkConnection connection in saved)
            {
                string savedRoot = FileSystemRoots.RootOf(connection.RemoteName);
                if (savedRoot == null || !SplitShare(savedRoot, out string savedHost, out string savedShare))
                    continue;

                // The share names must match under the key comparer, and the two host names must
                // resolve to the same machine.
                if (!PathKeyNormalizer.KeyComparer.Equals(savedShare, share) || !IsSameMachine(server, savedHost))
                    continue;

                OperationOrLog.Info("No credentials are saved for [{0}] as written; those saved for [{1}], the same share of the same machine, are used", root, savedRoot);

                return connection.Credentials;
            }

            return null;
        }

        /// <summary>The machine's addresses, asked for once and remembered.</summary>
        private IReadOnlyCollection<IPAddress> AddressesOf(string host)
        {
            // Cached per host without regard to case, so each name is resolved at most once per
            // pass, failed lookups included.
            if (_addresses.TryGetValue(host, out IReadOnlyCollection<IPAddress> known))
                return known;

            IReadOnlyCollection<IPAddress> addresses;
            if (IPAddress.TryParse(host, out IPAddress literal))
            {
                // An address as a name is that address, so it is not looked up.
                addresses = new[] { literal };
            }
            else
            {
                // A lookup that fails or returns null counts as no addresses, so no machine
                // matches that name.
                try { addresses = _addressesOf(host) ?? NoAddresses; }
                catch (Exception) { addresses = NoAddresses; }
            }

            // The empty result is cached as well, so a host that does not answer is not asked
            // again in the same pass.
            _addresses[host] = addresses;
            return addresses;
        }

        private static readonly IReadOnlyCollection<IPAddress> NoAddresses = Array.Empty<IPAddress>();

        /// <summary>
        /// The host and the first path level of a UNC root, or <c>false</c> for anything else.
        /// </summary>
        /// <remarks>
        /// The root is exactly <c>\\host\share</c> by construction (see
        /// <see cref="FileSystemRoots.RootOf"/>). A root whose first level carries a separator is
        /// refused.
        /// </remarks>
        private static bool SplitShare(string root, out string server, out string share)
        {
            server = null;
            share = null;

            if (string.IsNullOrEmpty(root) || !root.StartsWith(UncPrefix, StringComparison.Ordinal))
                return false;

            int separator = root.IndexOf(Separator, UncPrefix.Length);
            // An empty host, as in \\\share, or a root ending on the first separator is refused.
            // For \\srv\docs the separator is at 5, giving server "srv" and share "docs".
            if (separator <= UncPrefix.Length || separator == root.Length - 1)
                return false;

            server = root.Substring(UncPrefix.Length, separator - UncPrefix.Length);
            // Trailing separators are trimmed, so \\srv\docs\ gives the share "docs".
            share = root.Substring(separator + 1).TrimEnd(Separator);

            // A share with a further separator, as in \\srv\docs\sub, is refused.
            return share.Length > 0 && share.IndexOf(Separator) < 0;
        }

        private static IReadOnlyCollection<IPAddress> LookUp(string host)
        {
            Task<IPAddress[]> lookup = Dns.GetHostAddressesAsync(host);
            // A lookup still running after three seconds gives no addresses. The task is not
            // cancelled; its result is not read.
            if (!lookup.Wait(NameLookupTimeout))
                return NoAddresses;

            return lookup.Result;
        }

        /// <summary>
        /// The account's saved connections, read once when the share is first needed.
        /// </summary>
        private IEnumerable<INetworkConnection> Saved()
        {
            if (_saved != null)
                return _saved;

            try
            {
                // Entries that are null or have no remote name are dropped, so later code can read
                // RemoteName without a check.
                _saved = _savedConnections(_login).Where(connection => !string.IsNullOrEmpty(connection?.RemoteName)).ToList();
            }
            catch (Exception e)
            {
                OperationOrLog.Warn("Could not read the saved network credentials of the account [{0}], so its shares are skipped: {1}", _login, e.Message);
                // A read failure is remembered as an empty list, so the read is not tried again in
                // the same pass and every share needing credentials is skipped.
                _saved = Array.Empty<INetworkConnection>();
            }

            return _saved;
        }

        private static IEnumerable<INetworkConnection> LoadSavedConnections(string login)
        {
            return new NetworkConnectionRepository().Load(login, NetworkConnectionType.All);
        }

        private static bool IsDirectory(string root)
        {
            // Read through AlphaFS; any error, such as access denied, counts as not readable.
            try { return Alphaleonis.Win32.Filesystem.Directory.Exists(root); }
            catch (Exception) { return false; }
        }
    }
}
