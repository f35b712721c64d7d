using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    /// <summary>
    /// Failed to backup file
    /// </summary>
    public class ProtectFileFailed : Event<FileArgs>
    {
    }
}
