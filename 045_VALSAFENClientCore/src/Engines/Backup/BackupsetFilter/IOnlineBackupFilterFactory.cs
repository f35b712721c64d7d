/*
 * Creates backup set filters with fileset exclusions on by default, and offers a separate Refresh
 * call.
 */
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter
{
    public interface IOnlineBackupFilterFactory
    {
        IBackupsetFilter CreateBackupsetFilter(bool useFilesetExclusions = true);

        void Refresh();
    }
}
