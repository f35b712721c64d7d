/*
 * Creates a new non-retrying protect manager on each Create call.
 */
namespace VALSAFEN.Client.Core.Engines.Backup
{
    public class ProtectManagerFactoryCore: IProtectManagerFactory
    {
        public IProtectManager Create()
        {
            return new ProtectManagerCore();
        }
    }
}
