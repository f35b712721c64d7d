/*
 * Bus event whose payload is an Exception; it adds nothing to its base.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.ObraLio.Events
{
    public class BackupFailed : Event<System.Exception>
    {
        public BackupFailed()
        {
        }
    }
}
