/*
 * Base action contract whose KnownType attribute lets ScheduleTaskExeActionContract instances
 * serialize wherever this base type is declared.
 */
namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [System.Runtime.Serialization.KnownType(typeof(ScheduleTaskExeActionContract))]
    [System.Runtime.Serialization.DataContract]
    public class ScheduleTaskActionContract
    {
    }
}
