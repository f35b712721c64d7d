/*
 * Bus event raised with two long values to Action<long, long> subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FileProtectedLocally : Event<long, long>
    {
    }
}
