/*
 * Event carrying a FileUpload; ExchangeBackupPerformer collects these per database.
 */
namespace DorbeVex.ObraLio.Events.FileFolder
{
    public class FileUploaded : VALSAFEN.Client.Core.Events.EventBus.Event<Structs.FileUpload> {}
}
