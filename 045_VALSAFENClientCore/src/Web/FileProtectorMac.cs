/*
 * Adapts the base file protector for Mac clients by post-processing the protect-info objects the
 * base class builds. After the base class fills in an info object, the client folder path and file
 * name are passed through PathValidator.WindomizePath and then the info is returned. Both
 * overrides follow this order for hash-based and server-file protect requests.
 */
using VALSAFEN.Client.Core.Engine;
using VALSAFEN.Client.Core.Engine.FS;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Upload;
using VALSAFEN.Contracts.BackupServer;
using VALSAFEN.Contracts.BackupServer.RDSS;

namespace VALSAFEN.Client.Core.Web
{
    public class FileProtectorMac : FileProtector
    {
        public FileProtectorMac(IBackupServer backupServer, IWebExecutorFactory executorFactory) : base(backupServer, executorFactory)
        {
        }

        protected override ProtectByHashFileInfo NewProtectByHashInfo(FileEntryHash entry)
        {
            // The base call must run first, because it fills in the paths that the next two lines
            // rewrite.
            var info = base.NewProtectByHashInfo(entry);
            info.ClientFolderPath = PathValidator.WindomizePath(info.ClientFolderPath);
            info.ClientFileName = PathValidator.WindomizePath(info.ClientFileName);
            return info;
        }

        protected override ProtectFileInfo NewProtectFileInfo(ServerFileEntry serverFile)
        {
            var info = base.NewProtectFileInfo(serverFile);
            info.ClientFolderPath = PathValidator.WindomizePath(info.ClientFolderPath);
            info.ClientFileName = PathValidator.WindomizePath(info.ClientFileName);
            return info;
        }
    }
}
