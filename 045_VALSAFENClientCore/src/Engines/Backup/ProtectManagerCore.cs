/*
 * Concrete protect manager that never retries failed network folder size calculations.
 */
using VALSAFEN.Client.Core.Properties;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public class ProtectManagerCore : ProtectManagerBase
    {
        protected override bool IsNeedRetry()
        {
            return false;
        }
    }
}
