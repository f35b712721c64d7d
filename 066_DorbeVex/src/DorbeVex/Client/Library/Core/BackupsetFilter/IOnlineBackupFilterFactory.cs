/*
 * Declares a factory that hands out an IBackupsetFilter, plus a Refresh call; omitting the
 * argument passes useFilesetExclusions as true.
 */
namespace DorbeVex.Client.Library.Core.BackupsetFilter
{
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;

    public interface IOnlineBackupFilterFactory
    {
        IBackupsetFilter CreateBackupsetFilter(bool useFilesetExclusions = true);

        void Refresh();
    }
}
