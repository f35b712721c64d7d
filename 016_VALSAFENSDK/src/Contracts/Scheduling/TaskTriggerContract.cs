/*
 * Abstract base for all schedule triggers, where each KnownType entry lets that subtype
 * deserialize inside Triggers arrays, so any new trigger class must be listed here.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [KnownType(typeof(TaskTimeDailyContract))]
    [KnownType(typeof(TaskTimeHourlyContract))]
    [KnownType(typeof(TaskTimeMonthlyContract))]
    [KnownType(typeof(TaskTimeMonthlyDowContract))]
    [KnownType(typeof(TaskTimeOnceContract))]
    [KnownType(typeof(TaskTimeWeeklyContract))]
    [KnownType(typeof(TaskTriggerLogonContract))]
    [DataContract]
    public abstract class TaskTriggerContract {
    }
}
