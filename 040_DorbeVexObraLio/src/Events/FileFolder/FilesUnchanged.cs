namespace DorbeVex.ObraLio.Events.FileFolder
{
    /// <summary>
    /// Payload is an array of numbers describing unchanged files.
    /// </summary>
    public class FilesUnchanged : Client.Library.EventBus.Event<long[]> {}
}
