/*
 * Each Create call returns a new ProtectManagerUi as the protect manager.
 */
using VALSAFEN.Client.Core.Engines.Backup;

namespace DorbeVex.Client.Library.Core.Backup.FileSystem
{
    public class ProtectManagerFactoryUi : IProtectManagerFactory
    {
        public IProtectManager Create()
        {
            return new ProtectManagerUi();
        }
    }
}
