using DorbeVex.Client.Library.EventBus;

namespace DorbeVex.ObraLio.Events
{
    /// <summary>
    /// Event carrying the exception that failed a backup.
    /// </summary>
    public class BackupFailed : Event<System.Exception>
    {
        public BackupFailed()
        {
        }
    }
}
