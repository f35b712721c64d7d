using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public enum AbnormalBackupScopeChangedFilesCalculationMode
    {
        // Evaluate the previous backup only.
        [EnumMember]
        EvaluatePreviousBackupOnly = 0,
        // Evaluate an aggregated changed files count during a backup period.
        [EnumMember]
        AggregatedChangedCountDuringPeriod = 1,
        // Evaluate the max changed files count during a backup period.
        [EnumMember]
        MaxChangedCountDuringPeriod = 2,

    }
}
