/*
 * Event carrying a FileFail; the Exchange backup both raises and subscribes.
 */
namespace DorbeVex.ObraLio.Events.FileFolder
{
    public class FileFailed : VALSAFEN.Client.Core.Events.EventBus.Event<Structs.FileFail> {}
}
