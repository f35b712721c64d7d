/*
 * Bus event whose payload is a BackupType; it adds nothing to its base.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio.Events
{
    public class BackupCompleted : Event<BackupType>
    {
        public BackupCompleted()
        {
        }
    }
}
