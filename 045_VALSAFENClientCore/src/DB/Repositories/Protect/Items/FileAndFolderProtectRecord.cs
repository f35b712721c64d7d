using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect.Items
{
    /// <summary>
    /// A protect record with its path split into folder and file name, for writing.
    /// </summary>
    public class FileAndFolderProtectRecord : FileAndFolder
    {
        public FileAndFolderProtectRecord(IProtectRecord record) : base(record.Path, true)
        {
            Record = record;
        }

        public IProtectRecord Record { get; }
    }
}
