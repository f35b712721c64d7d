/*
 * Bus event raised with a single long value to its subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;
namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class UploadedFileFailed : Event<long>
    {
    }
}
