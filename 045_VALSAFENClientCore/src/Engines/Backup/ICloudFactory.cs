/*
 * A named factory that creates an ICloud for a session and a metadata cloud. cancellation is
 * optional and defaults to null.
 */
namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface ICloudFactory
    {
        string Name { get; }

        ICloud Create(IBackupSession session, IMetaDataCloud metaDataCloud, ICancellation cancellation = null);
    }
}
