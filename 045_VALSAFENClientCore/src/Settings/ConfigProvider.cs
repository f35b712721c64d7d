/*
 * Returns the shared Config.Instance, so every call yields the same object.
 */
namespace VALSAFEN.Client.Core.Settings
{
    public class ConfigProvider : IConfigProvider
    {
        public Config LoadConfig()
        {
            return Config.Instance;
        }
    }
}
