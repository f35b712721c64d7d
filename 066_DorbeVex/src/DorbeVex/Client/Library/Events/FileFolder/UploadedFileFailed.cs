using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    /// <summary>
    /// Failed to upload file to server
    /// </summary>
    public class UploadedFileFailed : Event<long>
    {
    }
}
