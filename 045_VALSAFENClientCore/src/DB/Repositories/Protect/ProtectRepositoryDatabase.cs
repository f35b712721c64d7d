/*
 * Binds the protect repository database contract to the shared Database base, passing the adapter
 * straight through.
 */
namespace VALSAFEN.Client.Core.DB.Repositories.Protect
{
    public class ProtectRepositoryDatabase : Database, IProtectRepositoryDatabase
    {
        public ProtectRepositoryDatabase(IDatabaseAdapter adapter) : base(adapter)
        {
        }
    }
}
