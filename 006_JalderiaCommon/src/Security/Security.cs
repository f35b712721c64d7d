/*
 * Defines the permission flags used to tag remotable members, session tokens with a fixed validity
 * window, a credential provider for a user name and password, and an in-memory token cache. A
 * Token is built with a name, a Permission and an authority, then stored in
 * TokenCacheAuthorization under its Id, where GetToken looks it up again. A timer started in the
 * cache's constructor periodically removes tokens whose IsValid has turned false.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Timers;
using Jalderia.Base.Tracing;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Single-bit values combine with |; conversion to and from other types goes through
    /// PermissionConverter.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof (PermissionConverter))]
    public enum Permission
    {
        AuthorizationRequired = 0x0,

        /// <summary>
        /// SynonimValue attaches one or more synonym strings to a value, which are read back
        /// through SynonimValueAttribute.Value.
        /// </summary>
        [SynonimValue("R")]
        ReadOnly = 0x1,

        [SynonimValue("RMS")]
        Maintenance = 0x2,

        [SynonimValue("RM")]
        ResourcesMaintainer = 0x4,

        [SynonimValue("RMNB MDRV ARPO UNS BRWS RNAS GARMI GAVMI")]
        Backuper = 0x8,

        Operator = 0x10,

        [SynonimValue("A")]
        Administrator = 0x20,

        RemoteBackuper = 0x40,

        RemoteRebooter = 0x80,

        AuthenticatedSso = 0x100,

        /// <summary>
        /// Any is 0x13F, the union of seven roles: ReadOnly through Administrator plus
        /// AuthenticatedSso. RemoteBackuper, RemoteRebooter, Anonymous and every value from 0x400
        /// up fall outside it.
        /// </summary>
        Any = AuthenticatedSso | Administrator | Operator | Backuper | ResourcesMaintainer | Maintenance | ReadOnly,
        Anonymous = 0x200,

        BackupRestore = 0x400,
        Editor = 0x800,
        BackupOperator = 0x1000,
        Read = 0x2000,
        Write = 0x4000,
        Execute = 0x8000,
        Admin = 0x10000,
        AgentMain = 0x20000,
        AgentAdmin = 0x40000,
        Network = 0x80000,
        Unknown = 0x100000,
    }

    public class SynonimValueAttribute : Attribute
    {
        private readonly string[] value;

        public SynonimValueAttribute(params string[] value)
        {
            this.value = value;
        }

        public string[] Value
        {
            get { return value; }
        }
    }

    [Serializable]
    public class Token
    {
        /// <summary>
        /// Token lifetime in minutes; it is internal so other code in this assembly can reuse it.
        /// </summary>
        internal const int ValidPeriod = 30;
        /// <summary>
        /// The number of seconds by which ValidFrom is set back, so a token checked right at
        /// creation, or by a clock slightly behind, still passes IsValid.
        /// </summary>
        private const int MistimingConfidentialInterval = 10;
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        public readonly Guid Id;
        public readonly AuthorityType AuthorityType;
        public readonly string AuthorityName;
        public readonly string Name;
        /// <summary>
        /// A fresh random Guid for each token, in hex-grouped form. GetLogId prints this value, not
        /// Id.
        /// </summary>
        public readonly string PublicId = Guid.NewGuid().ToString("X");
        public DateTime ValidFrom;
        public DateTime ValidTo;
        public readonly Permission Permission;
        /// <summary>
        /// A shared anonymous token with AuthorityType.None and empty names. Its window is fixed
        /// when the static fields initialize, so its IsValid turns false 30 minutes later.
        /// </summary>
        public static readonly Token Empty = new Token(Guid.Empty, string.Empty, Permission.Anonymous, AuthorityType.None, string.Empty);

        public Token(string username, Permission role, AuthorityType type, string authorityName) : this(Guid.NewGuid(), username, role, type, authorityName) { }

        private string clienMachineName = "Not specified";

        private Token(Guid id, string username, Permission role, AuthorityType type, string authorityName)
        {
            Name = username;
            this.Permission = role;
            Id = id;
            AuthorityType = type;
            AuthorityName = authorityName;
            // Reading UtcNow once gives both bounds the same base: a token created at T is valid
            // from T-10s to T+30min.
            var utcNow = DateTime.UtcNow;
            ValidFrom = utcNow.Subtract(TimeSpan.FromSeconds(MistimingConfidentialInterval));
            ValidTo = utcNow.AddMinutes(ValidPeriod);
        }

        public bool IsValid
        {
            get
            {
                var utcNow = DateTime.UtcNow;
                // Both ends are inclusive. ValidFrom and ValidTo are public fields, so changing
                // them moves the window.
                return ValidFrom <= utcNow && utcNow <= ValidTo;
            }
        }

        public string ClientMachineName
        {
            get { return clienMachineName; }
            set { clienMachineName = value; }
        }

        public string GetLogId()
        {
            // Times are formatted with the invariant culture, so log lines look the same under
            // every machine locale.
            return string.Format("User[{0}\\{1} {2}] Valid[{3}-{4}] PID '{5}'",
                Name,
                AuthorityName,
                Permission,
                ValidFrom.ToString(DateTimeFormat, CultureInfo.InvariantCulture),
                ValidTo.ToString(DateTimeFormat, CultureInfo.InvariantCulture),
                PublicId);
        }

        public override string ToString()
        {
            return GetLogId();
        }
    }

    public class UserCredentialsProvider : ICredentialProvider
    {
        private readonly AuthorityCredentials credentials;

        public UserCredentialsProvider(string name, string password, string domain)
        {
            // Both constructors mark the credentials for both the Ads and Workgroup authorities.
            credentials = new AuthorityCredentials(name, password, domain, AuthorityType.Ads | AuthorityType.Workgroup);
        }

        public UserCredentialsProvider(NetworkCredential credential)
        {
            credentials = new AuthorityCredentials(credential.UserName, credential.Password, credential.Domain, AuthorityType.Ads | AuthorityType.Workgroup);
        }

        public AuthorityCredentials GetCredentials()
        {
            return credentials;
        }

        /// <summary>
        /// Returns null for every host; only the parameterless overload returns the stored
        /// credentials.
        /// </summary>
        public AuthorityCredentials GetCredentials(string host)
        {
            return null;
        }

        public override string ToString()
        {
            var userName = credentials != null ? credentials.UserName : string.Empty;
            return string.Format("[UserCredentialsProvider {0}]", userName);
        }
    }

    public class TokenCacheAuthorization
    {
        /// <summary>
        /// Sweep period in seconds; 3600 gives a timer interval of 3,600,000 ms.
        /// </summary>
        protected int SweepFrequency = 3600;
        protected readonly System.Collections.Concurrent.ConcurrentDictionary<Guid, Token> Tokens = new System.Collections.Concurrent.ConcurrentDictionary<Guid, Token>();
        protected System.Security.Cryptography.HashAlgorithm Hasher = new SHA256Managed();
        private Timer sweepTimer;
        private readonly System.Diagnostics.TraceSource traceSource;

        /// <summary>
        /// A null sweppFrequency keeps the 3600 default. The sweeper starts at once, so the cache
        /// prunes itself for its whole life.
        /// </summary>
        public TokenCacheAuthorization(System.Diagnostics.TraceSource trace,int? sweppFrequency)
        {
            traceSource = trace;
            if (sweppFrequency.HasValue)
                SweepFrequency = sweppFrequency.Value;
            StartTokenSweeper();
        }

        public TokenCacheAuthorization(System.Diagnostics.TraceSource trace) : this(trace,null)
        {
        }

        public bool GetToken(Guid id, out Token token)
        {
            Token tok = null;
            if (Tokens.TryGetValue(id, out tok))
            {
                token = tok;
                return true;
            }
            token = null;
            return false;
        }

        public void AddOrUpdate(Token token)
        {
            // The logged count is read before the insert, so it excludes this token.
            traceSource.TraceMessage(System.Diagnostics.TraceEventType.Information, "[CACHE_A] Add new token '{0}' to cache, total tokens count = '{1}'", token.GetLogId(), Tokens.Count);
            // A token with an existing Id replaces the older one.
            Tokens.AddOrUpdate(token.Id, token, (key, oldValue) => token);
        }

        private void StartTokenSweeper()
        {
            if (sweepTimer == null)
            {
                // System.Timers.Timer repeats by default and raises Elapsed on a pool thread, so
                // sweeps run alongside cache calls; the concurrent dictionary handles that
                // overlap.
                sweepTimer = new Timer(SweepFrequency*1000);
                sweepTimer.Elapsed += SweepTokens;
                sweepTimer.Start();
            }
        }

        private void SweepTokens(object sender, ElapsedEventArgs e)
        {
            // Works on a snapshot so removals do not disturb the walk; a token added in the
            // meantime waits for the next sweep.
            var current = Tokens.ToArray();
            foreach (var cacheEntry in current)
                RemoveIfExpired(cacheEntry.Value);
            current = null;
        }

        private void RemoveIfExpired(Token token)
        {
            Token removedToken;
            // IsValid is checked first, so valid tokens are left alone; the trace is written only
            // when this call did the removal.
            if (!token.IsValid && Tokens.TryRemove(token.Id, out removedToken))
                traceSource.TraceMessage(System.Diagnostics.TraceEventType.Information, "[CACHE_A] Successfully removed token as expired: {0}", removedToken.GetLogId());
        }
    }
}
