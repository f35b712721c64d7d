using VALSAFEN.Client.Core;

namespace DorbeVex.Client.Library.Core.Backup
{
    /// <summary>
    /// Creates clouds. The name is used as a key, so it must be unique.
    /// </summary>
    public interface ICloudFactory
    {
        /// <summary>
        /// Has to be unique
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Create a cloud
        /// </summary>
        ICloud Create(IBackupSession session, IMetaDataCloud metaDataCloud, ICancellation cancellation = null);
    }
}
