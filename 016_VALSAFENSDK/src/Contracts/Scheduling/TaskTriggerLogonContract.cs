/*
 * Trigger with no data members, so its type alone identifies the trigger kind.
 */
namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [System.Runtime.Serialization.DataContract]
    public sealed class TaskTriggerLogonContract : TaskTriggerContract
    {
        public TaskTriggerLogonContract ()
        {
        }
    }
}
