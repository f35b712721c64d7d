using System;
using System.IO;
using System.Net;
using System.Threading;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Web;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Read-only stream over the body of a download url. When the connection breaks, it waits for
    /// the ping connection to come back and asks for the rest with a Range request, so a restore
    /// goes on from the byte it reached. The web binding is kept for the caller's failover; with
    /// turnOffFailOverRecovery a broken download is not resumed.
    /// </summary>
    public class HttpRangeStream : Stream
    {
        private const int MaxResumeAttempts = 5;

        private readonly string _url;
        private readonly IPingConnection _pingConnection;
        private readonly IWebBinding _webBinding;
        private readonly bool _turnOffFailOverRecovery;
        private readonly CancellationToken _cancellation;
        private HttpWebResponse _response;
        private Stream _body;
        private long _position;
        private long _length = -1;

        public HttpRangeStream(string url, IPingConnection pingConnection, IWebBinding webBinding, bool turnOffFailOverRecovery, CancellationToken cancellation)
        {
            _url = url ?? throw new ArgumentNullException(nameof(url));
            _pingConnection = pingConnection;
            _webBinding = webBinding;
            _turnOffFailOverRecovery = turnOffFailOverRecovery;
            _cancellation = cancellation;
        }

        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => false;

        public override long Length
        {
            get
            {
                if (_length < 0)
                    Open();
                return _length;
            }
        }

        public override long Position
        {
            get => _position;
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            for (var attempt = 0; ; attempt++)
            {
                _cancellation.ThrowIfCancellationRequested();
                try
                {
                    if (_body == null)
                        Open();
                    var read = _body.Read(buffer, offset, count);
                    _position += read;
                    return read;
                }
                catch (Exception ex) when ((ex is IOException || ex is WebException) && !_turnOffFailOverRecovery && attempt < MaxResumeAttempts)
                {
                    CloseResponse();
                    _pingConnection?.Establish(_cancellation);
                }
            }
        }

        private void Open()
        {
            var request = (HttpWebRequest)WebRequest.Create(_url);
            request.Method = "GET";
            if (_position > 0)
                request.AddRange(_position);
            _response = (HttpWebResponse)request.GetResponse();
            if (_length < 0)
                _length = _position + _response.ContentLength;
            _body = _response.GetResponseStream();
        }

        private void CloseResponse()
        {
            _body?.Dispose();
            _body = null;
            _response?.Close();
            _response = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseResponse();
                _pingConnection?.Dispose();
            }

            base.Dispose(disposing);
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
