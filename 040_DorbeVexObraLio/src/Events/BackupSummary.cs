namespace DorbeVex.ObraLio.Events
{
    /// <summary>
    /// Carries the selection totals computed before any file is uploaded.
    /// </summary>
    public class BackupSummary : Client.Library.EventBus.Event<Contracts.BackupSummary>
    {
    }
}
