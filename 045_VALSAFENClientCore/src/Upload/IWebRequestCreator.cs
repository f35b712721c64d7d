using System;
using System.Net;


namespace VALSAFEN.Client.Core.Upload
{
    /// <summary>
    /// Makes upload requests that use the configured proxy and URI.
    /// </summary>
    public interface IWebRequestCreator
    {
        HttpWebRequest New();

        IWebProxy WebProxy { get; set; }
        Uri UploadUri { get; }
    }
}
