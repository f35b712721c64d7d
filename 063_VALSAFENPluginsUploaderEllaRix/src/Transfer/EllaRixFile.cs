using System;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Plugins.Uploader.Core.Transfer;

namespace VALSAFEN.Plugins.Uploader.EllaRix.Transfer
{
    /// <summary>
    /// Keeps information about a file, which was uploaded into EVSATO cloud.
    /// </summary>
    public class EllaRixFile : CloudFileBase
    {
        /// <summary>
        /// Every server name ends with this suffix.
        /// </summary>
        private const string Aes256Extension = ".zip.aes256";

        /// <summary>
        /// Initializes a new instance of the <see cref="EllaRixFile"/> class.
        /// </summary>
        /// <param name="localFile">Local file.</param>
        /// <param name="uploadPhysicalPath">A physical path of a cloud location where the local file should be uploaded.</param>
        /// <param name="encKey">An encryption key to be used for encrypting the file being uploaded.</param>
        /// <param name="backupType">Specifies a type of the backup.</param>
        public EllaRixFile(
            DataUnit localFile,
            string uploadPhysicalPath,
            IEncKey encKey,
            BackupType backupType)
            : base(localFile, GetServerFilename(localFile), uploadPhysicalPath, encKey, backupType)
        {
        }

        /// <summary>
        /// Uses the unit's own server name when present; a null unit or empty name gets a random
        /// GUID, so that file's name differs on every call.
        /// </summary>
        private static string GetServerFilename(DataUnit localFile)
        {
            var name = localFile?.ServerFilenameWithoutExtension;
            // Example: a name of "abc" gives "abc.zip.aes256"; an empty one gives 32 hex digits
            // plus the suffix.
            return (string.IsNullOrEmpty(name) ? Guid.NewGuid().ToString("N") : name) + Aes256Extension;
        }
    }
}
