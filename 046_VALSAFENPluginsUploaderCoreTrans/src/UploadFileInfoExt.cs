/*
 * Pairs the server's upload file info with the physical upload path; both are stored as given,
 * without null checks.
 */
using VALSAFEN.Contracts.BackupServer.RDSS;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public class UploadFileInfoExt
    {
        public UploadFileInfo UploadFileInfo { get; }
        public string UploadPhysicalPath { get; }

        public UploadFileInfoExt(UploadFileInfo uploadFileInfo, string uploadPhysicalPath)
        {
            UploadFileInfo = uploadFileInfo;
            UploadPhysicalPath = uploadPhysicalPath;
        }
    }
}
