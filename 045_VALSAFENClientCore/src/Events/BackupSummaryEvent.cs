/*
 * Bus event that hands subscribers a BackupSummary object when raised.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Events
{
    public class BackupSummaryEvent : Event<BackupSummary>
    {
    }
}
