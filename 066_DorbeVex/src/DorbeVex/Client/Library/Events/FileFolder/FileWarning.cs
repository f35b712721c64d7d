using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    /// <summary>
    /// File is ignored from backup due granular errors
    /// </summary>
    public class FileWarning : Event<FileArgs>
    {
    }
}
