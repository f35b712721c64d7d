/*
 * Bus event handing subscribers a FileArgs that describes a file warning.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FileWarning : Event<FileArgs>
    {
    }
}
