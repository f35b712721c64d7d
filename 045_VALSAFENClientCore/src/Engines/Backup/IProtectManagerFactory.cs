/*
 * Creates a new IProtectManager and takes no arguments.
 */
namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface IProtectManagerFactory
    {
        IProtectManager Create();
    }
}
