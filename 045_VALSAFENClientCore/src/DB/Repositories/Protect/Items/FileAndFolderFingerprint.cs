using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect.Items
{
    /// <summary>
    /// A fingerprint with its path split into folder and file name, for writing.
    /// </summary>
    public class FileAndFolderFingerprint : FileAndFolder
    {
        public FileAndFolderFingerprint(Fingerprint fingerprint) : base(fingerprint.Path, true)
        {
            Fingerprint = fingerprint;
        }

        public Fingerprint Fingerprint { get; }
    }
}
