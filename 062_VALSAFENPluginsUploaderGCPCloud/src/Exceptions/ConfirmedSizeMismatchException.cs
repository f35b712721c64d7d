using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Plugins.Uploader.GCPCloud.Exceptions
{
    /// <summary>
    /// The storage confirmed fewer bytes of a resumable upload than were sent; the rest can be sent
    /// again from the confirmed offset. Written from its callers in GcpTransportStreamResumable.
    /// </summary>
    [Serializable]
    public class ConfirmedSizeMismatchException : GcpWebException
    {
        public ConfirmedSizeMismatchException(long sentOffset, long serverOffset)
            : base($"Server confirmed size does not match the size of the sent data. Server offset: {serverOffset}. Sent offset: {sentOffset}.")
        {
            SentOffset = sentOffset;
            ServerOffset = serverOffset;
        }

        protected ConfirmedSizeMismatchException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public long SentOffset { get; }

        public long ServerOffset { get; }

        public static ConfirmedSizeMismatchException New(long sentOffset, long serverOffset)
        {
            return new ConfirmedSizeMismatchException(sentOffset, serverOffset);
        }
    }
}
