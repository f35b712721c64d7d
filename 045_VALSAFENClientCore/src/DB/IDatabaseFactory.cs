/*
 * Hands out database handles, mostly as synchronous IDatabase objects. The protect database is the
 * exception: it comes back as a Task of a repository-specific type and takes a caller-supplied
 * sync object.
 */
using System.Threading.Tasks;

namespace VALSAFEN.Client.Core.DB
{
    public interface IDatabaseFactory
    {
        IDatabase NewRecoverDatabase();
        IDatabase NewConfigDatabase();
        Task<IProtectRepositoryDatabase> NewProtectDatabase(object syncObj);
        IDatabase NewStatisticsDatabase();
        IDatabase NewLBProtectDatabase(string pathToLocalBackupFolder);
        IDatabase NewIgnyteSessionsInfoDatabase(string ignyteTargetFolderPath);
        string ProtectDbFilePath { get; }
    }
}
