/*
 * Contract for supplying two UploadFileInfoExt values, one regular and one resumable.
 */
using VALSAFEN.Plugins.Uploader.Core.Transfer;

namespace VALSAFEN.Plugins.Uploader.S3Cloud.Transfer
{
    public interface IDirectUrlProvider
    {
        UploadFileInfoExt GetRegular();
        UploadFileInfoExt GetResumable();
    }
}
