/*
 * Declares an event-bus event type whose payload is one FileDeletedByRetentionPolicyArgs value.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    public class FileDeletedByRetentionPolicy : Event<FileDeletedByRetentionPolicyArgs> { }
}
