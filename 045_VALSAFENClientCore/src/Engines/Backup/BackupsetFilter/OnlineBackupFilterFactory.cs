/*
 * Hands out one cached OnlineBackupFilter for the current account, built from the saved user
 * settings and the exclusions of the stored online fileset. Refresh or any OptionsFilterSavedEvent
 * clears the cache, so the next CreateBackupsetFilter call rebuilds it.
 */
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.FileSet;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Settings;
using System;

namespace VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter
{
    public class OnlineBackupFilterFactory : IOnlineBackupFilterFactory
    {
        private static readonly Lazy<IOnlineBackupFilterFactory> _lazyInstance =
            new Lazy<IOnlineBackupFilterFactory>(() => new OnlineBackupFilterFactory(), isThreadSafe: false);

        private Fileset _fileset;
        private OnlineBackupFilter _onlineBackupFilter;
        private readonly object _lock = new object();

        private OnlineBackupFilterFactory()
        {
            //subscribing on event
            Global.EventBus.Event<OptionsFilterSavedEvent>().Subscribe(param =>
            {
                _fileset = null;
                _onlineBackupFilter = null;
            });
        }

        public static IOnlineBackupFilterFactory Instance { get { return _lazyInstance.Value; } }

        /// <summary>
        /// useFilesetExclusions matters only on the call that builds the filter; later calls return
        /// the cached filter whatever flag they pass.
        /// </summary>
        public IBackupsetFilter CreateBackupsetFilter(bool useFilesetExclusions = true)
        {
            lock (_lock)
            {
                // The cache test looks at _fileset alone; when no fileset is stored it stays null
                // and the filter is rebuilt on every call.
                if (_fileset == null)
                {
                    var repository = new BackupsetRepository();
                    _fileset = repository.LoadFileset(Global.Account.Login, BackupOption.IsOnlineBackup);
                    _onlineBackupFilter = new OnlineBackupFilter(UserSettings.Load(Global.Account.Login),
                        _fileset == null || !useFilesetExclusions ? null : _fileset.GetExclusions());
                }

                return _onlineBackupFilter;
            }
        }

        public void Refresh()
        {
            lock (_lock)
            {
                _fileset = null;
                _onlineBackupFilter = null;
            }
        }
    }
}
