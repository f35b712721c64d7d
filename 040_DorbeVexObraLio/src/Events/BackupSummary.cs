/*
 * Event-bus event carrying a Contracts.BackupSummary as its payload.
 */
namespace DorbeVex.ObraLio.Events
{
    public class BackupSummary : VALSAFEN.Client.Core.Events.EventBus.Event<Contracts.BackupSummary>
    {
    }
}
