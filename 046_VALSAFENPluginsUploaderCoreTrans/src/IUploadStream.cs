/*
 * Upload stream contract exposing the file info, hash and delegating stream views, and a running
 * written total.
 */
namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public interface IUploadStream
    {
        UploadFileInfoExt UploadFileInfo { get; }
        IHashStream AsHashStream { get; }
        DelegatingUploadStream AsDelegatingStream { get; }
        long TotalWritten { get; }
    }
}
