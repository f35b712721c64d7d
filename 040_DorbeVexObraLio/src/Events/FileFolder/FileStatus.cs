namespace DorbeVex.ObraLio.Events.FileFolder
{
    /// <summary>
    /// Reports the status decided for one file by path.
    /// </summary>
    public class FileStatus : Client.Library.EventBus.Event<Structs.FileStat> {}
}
