/*
 * Holds a remoting message, its transport headers and a private in-memory copy of a request
 * stream. The public constructor drains the caller's stream into two identical buffers, keeps one
 * and hands the other back through the ref parameter.
 */
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace Jalderia.Common.Security
{
    public class AsyncProcessingState
    {
        private readonly Stream storedStream;
        private readonly ITransportHeaders headers;
        private readonly IMessage msg;

        public AsyncProcessingState(IMessage msg, ITransportHeaders headers, ref Stream stream)
        {
            this.msg = msg;
            this.headers = headers;
            storedStream = DuplicateStream(ref stream);
        }

        /// <summary>
        /// Derived types use this to keep the given stream as is, without copying.
        /// </summary>
        protected AsyncProcessingState(IMessage msg, ITransportHeaders headers, Stream stream)
        {
            this.msg = msg;
            this.headers = headers;
            this.storedStream = stream;
        }

        public Stream Stream
        {
            get { return storedStream; }
        }

        public ITransportHeaders Headers
        {
            get { return headers; }
        }

        public IMessage Message
        {
            get { return msg; }
        }

        private static Stream DuplicateStream(ref Stream s)
        {
            var offilneStream = new MemoryStream();
            var inLineStream = new MemoryStream();
            byte[] data = new byte[1024];
            int bytesRead;

            while ((bytesRead = s.Read(data, 0, data.Length)) > 0)
            {
                offilneStream.Write(data, 0, bytesRead);
                inLineStream.Write(data, 0, bytesRead);

            }
            // The source is closed once fully read; both copies are rewound to position 0 so each
            // reader starts at the first byte.
            s.Close();
            offilneStream.Position = 0;
            inLineStream.Position = 0;

            s = offilneStream;

            return inLineStream;
        }
    }
}
