using VALSAFEN.Plugins.Uploader.Core.Transfer;

namespace VALSAFEN.Plugins.Uploader.GCPCloud.Transfer;

/// <summary>
/// Provides direct upload URLs in the GCP context.
/// </summary>
public interface IDirectUrlProvider
{
    /// <summary>
    /// Gets URL info of a direct (non-resumable) upload request.
    /// </summary>
    /// <returns>Populated <see cref="UploadFileInfoExt"/> for regular uploads.</returns>
    UploadFileInfoExt GetRegular();

    /// <summary>
    /// Gets URL info of a direct (resumable) upload request.
    /// </summary>
    /// <returns>Populated <see cref="UploadFileInfoExt"/> for resumable uploads.</returns>
    UploadFileInfoExt GetResumable();
}
