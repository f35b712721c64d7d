/*
 * Event-bus event whose payload is the BackupType of a backup.
 */
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio.Events
{
    public class BackupStarted : VALSAFEN.Client.Core.Events.EventBus.Event<BackupType>
    {
    }
}
