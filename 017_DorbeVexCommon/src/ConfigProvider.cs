/*
 * Implements IConfigProvider by returning Config.Instance on each LoadConfig call, without reading
 * or building configuration itself.
 */
using DorbeVex.Common;
using DorbeVex.Common.DTO;
using DorbeVex.Common.Enums;
using DorbeVex.Common.Helpers;
using DorbeVex.Common.Providers;

namespace DorbeVex.Common
{
    public class ConfigProvider : IConfigProvider
    {
        public Config LoadConfig()
        {
            return Config.Instance;
        }
    }
}
