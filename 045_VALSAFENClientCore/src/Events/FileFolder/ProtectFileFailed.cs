/*
 * Bus event handing subscribers a FileArgs for a file that failed protection.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class ProtectFileFailed : Event<FileArgs>
    {
    }
}
