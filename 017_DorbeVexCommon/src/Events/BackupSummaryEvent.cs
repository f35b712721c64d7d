/*
 * Declares a named event type on Event<BackupSummary>; it adds no members.
 */
using DorbeVex.Common.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Common.Events
{
    public class BackupSummaryEvent : Event<BackupSummary>
    {
    }
}
