/*
 * Returns one HistoryEvent field as text, chosen by EventFieldType, so callers can read fields
 * without naming properties.
 */
using VALSAFEN.Contracts.CentralManagement.DataContracts;

namespace VALSAFEN.Contracts.CentralManagement.Extensions
{
    public static class HistoryEventExtensions
    {
        public static string GetFieldValue(this HistoryEvent that, EventFieldType fieldType)
        {
            // A null event yields an empty string instead of throwing.
            if (that == null) return string.Empty;

            switch (fieldType)
            {
                case EventFieldType.AccountName:
                    return that.AccountName;
                // ApplianceName reads AccountName as well.
                case EventFieldType.ApplianceName:
                    return that.AccountName;
                case EventFieldType.SystemName:
                    return that.SystemName;
                case EventFieldType.BackupType:
                    return that.EventBackupType.ToString();
                // Any other field type yields an empty string, but the named cases return the
                // stored property unchanged, which can itself be null.
                default:
                    return string.Empty;
            }
        }

    }
}
