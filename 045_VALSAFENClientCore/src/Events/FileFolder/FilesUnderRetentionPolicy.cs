/*
 * Bus event raised with two long values to its subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FilesUnderRetentionPolicy : Event<long, long>
    {
    }
}
