/*
 * MSI condition strings for scheduling custom actions. WIX_UPGRADE_DETECTED marks an upgrade,
 * REMOVE="ALL" marks full removal, UPGRADINGPRODUCTCODE marks removal by a newer product, and
 * SOSPASS is true when that property is set.
 */
using WixSharp;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public static class VALSAFENInstallConditions
    {
        public static readonly Condition UpgradeOrRemove = new Condition("WIX_UPGRADE_DETECTED OR REMOVE=\"ALL\"");
        public static readonly Condition UpgradeNotRemove = new Condition("WIX_UPGRADE_DETECTED AND (NOT REMOVE=\"ALL\")");
        public static readonly Condition RemoveAndNotUpgradingProductCode = new Condition("REMOVE=\"ALL\" AND (NOT UPGRADINGPRODUCTCODE)");
        public static readonly Condition NotRemoveAndSOSPASS = new Condition("NOT REMOVE=\"ALL\" AND SOSPASS");
    }
}
