using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Recovery
{
    /// <summary>
    /// A download read through PausableCryptoStream was stopped (Stop was called).
    /// </summary>
    [Serializable]
    public class DownloadAbortedException : VALSAFENException
    {
        public DownloadAbortedException(bool stopped) : base("Download aborted") { }

        protected DownloadAbortedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
