namespace DorbeVex.ObraLio.Events.FileFolder
{
    /// <summary>
    /// Raised with path and size when a file upload begins.
    /// </summary>
    public class FileStarted : Client.Library.EventBus.Event<Structs.FileParam> {}
}
