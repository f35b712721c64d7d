/*
 * Declares an event-bus event type with two long values, so argument order must match subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    public class FilesUnderRetentionPolicy : Event<long, long> { }
}
