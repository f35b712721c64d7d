/*
 * CloudFile for Exchange backup files. It is uploaded under the file's LogicalPath, and it is
 * valid only when the base checks pass and the file is an existing ExchangeBackupsetFile.
 */
using System.Reflection;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Common.Logging;
using Operations.Logger;
using DorbeVex.ObraLio.Transfer;

namespace DorbeVex.ObraLio.Exchange
{
    #pragma warning disable 1591
    public class ExchangeCloudFile : CloudFile
    {
        static readonly ILog log = LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        public ExchangeCloudFile(BackupsetFile localfile) : base(localfile)
        {}

        protected override string GetActualFilePath()
        {
            // A file of any other type yields an empty path.
            ExchangeBackupsetFile file = localfile as ExchangeBackupsetFile;

            if (file == null)
                return string.Empty;

            return file.LogicalPath;
        }

        protected override bool IsValid()
        {
            ExchangeBackupsetFile file = localfile as ExchangeBackupsetFile;

            // Existence is checked and logged before the base check, so the log line appears even
            // when the base rejects the file.
            bool exists = file != null && file.Exists();

            if (log.IsInfoEnabled)
                log.Info("Exchange file {0}:{1}", Name, exists ? string.Empty : "not found");

            if (base.IsValid())
            {
                return exists;
            }

            return false;
        }
    }
}
