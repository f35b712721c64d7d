/*
 * Bus event handing subscribers a FileArgs that describes a failed file.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FileFailed : Event<FileArgs>
    {
    }
}
