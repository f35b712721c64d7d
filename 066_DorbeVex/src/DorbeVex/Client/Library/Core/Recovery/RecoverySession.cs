/*
 * Bundles the services one recovery run shares: the recovery context, two path resolvers, the
 * encryption key, the event bus, the local backup manager and a cancellation token. All are fixed
 * at construction and exposed read-only through IRecoverySession, so every consumer of one session
 * sees the same instances. RecoveryWebDataCache, for example, reaches the account, the
 * all-versions flag and the cancellation token through RecoveryProcessor.RecoverySession.
 */
using System;
using System.Threading;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Recovery;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup;
using IEncKey = VALSAFEN.Client.Core.Secure.IEncKey;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public class RecoverySession : IRecoverySession
    {
        private readonly IRecoveryContext _recoveryContext;
        private readonly IOverrideFileResolver _overrideFileResolver;
        private readonly IUndefinedOriginalPathResolver _undefinedOriginalPathResolver;
        private readonly IEncKey _encKey;
        private readonly IEventBus _eventBus;
        private readonly ILocalBackupManager _localBackupManager;
        private readonly CancellationToken _cancellation;
        #region Ctors
        /// <summary>
        /// Each reference argument goes through Guard.AgainstNull with its own parameter name, and
        /// the value Guard returns is what gets stored.
        /// </summary>
        public RecoverySession(
            IRecoveryContext recoveryContext,
            IOverrideFileResolver overrideResolver,
            IUndefinedOriginalPathResolver undefinedOriginalPathResolver,
            IEncKey encKey,
            IEventBus eventBus,
            ILocalBackupManager localBackupManager,
            CancellationToken cancellation)
        {
            _recoveryContext = Guard.AgainstNull(recoveryContext, "recoveryContext");
            _overrideFileResolver = Guard.AgainstNull(overrideResolver, "overrideResolver");
            _undefinedOriginalPathResolver = Guard.AgainstNull(undefinedOriginalPathResolver, "undefinedOriginalPathResolver");
            _encKey = Guard.AgainstNull(encKey, "encKey");
            _eventBus = Guard.AgainstNull(eventBus, "eventBus");
            _localBackupManager = Guard.AgainstNull(localBackupManager, "localBackupManager");
            // CancellationToken is a struct and cannot be null, so it is stored without a guard; a
            // default token is never cancelled.
            _cancellation = cancellation;
        }
        #endregion Ctors
        #region IRecoverySession Members
        /// <summary>
        /// The properties only read readonly fields and there are no setters, so a session's
        /// services cannot be swapped after construction.
        /// </summary>
        public IRecoveryContext RecoveryContext { get { return _recoveryContext; } }
        public IOverrideFileResolver OverrideResolver { get { return _overrideFileResolver; } }
        public IUndefinedOriginalPathResolver UndefinedOriginalPathResolver { get { return _undefinedOriginalPathResolver; } }
        public IEncKey EncKey { get { return _encKey; } }
        public IEventBus EventBus { get { return _eventBus; } }
        public ILocalBackupManager LocalBackupManager { get { return _localBackupManager; } }
        public CancellationToken Cancellation { get { return _cancellation; } }
        #endregion IRecoverySession Members
    }
}
