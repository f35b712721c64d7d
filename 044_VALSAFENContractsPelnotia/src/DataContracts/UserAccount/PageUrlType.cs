/*
 * DashboardDefault is fixed at 0 and the rest follow, so FileFolderBackupHistoryEvents is 2 and
 * BaremetalBackupHistoryEvents is 6.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount
{
    public enum PageUrlType
    {
        [EnumMember] DashboardDefault = 0,
        [EnumMember] DashboardBareMetalSettings,
        [EnumMember] FileFolderBackupHistoryEvents,
        [EnumMember] AdvancedBackupHistoryEvents,
        [EnumMember] ExchangeBackupHistoryEvents,
        [EnumMember] MSSqlBackupHistoryEvents,
        [EnumMember] BaremetalBackupHistoryEvents,
    }
}
