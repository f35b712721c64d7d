using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Raised when a resumable upload cannot go on, so the file has to be uploaded again from the start.
    /// </summary>
    [Serializable]
    public class ResumableUploadFailedException : VALSAFENException
    {
    }
}
