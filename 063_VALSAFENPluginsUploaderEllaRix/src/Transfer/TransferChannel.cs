using System;
using System.IO;
using System.Net;
using System.Text;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Plugins.Uploader.EllaRix.Transfer
{
    /// <summary>
    /// One server file on the upload server (the Restransfer page of the web binding): each packet
    /// is posted with its offset, and the server answers the length and CRC32 it then holds
    /// ("length;CRC32" in hex); a packet the server takes at another offset is a warning, and a
    /// failed call a communication error.
    /// </summary>
    public sealed class TransferChannel : ITransferChannel
    {
        private readonly string _uploadUrl;

        public TransferChannel(string uploadUrl, string serverFilePath)
        {
            _uploadUrl = Guard.AgainstNullOrEmpty(uploadUrl, nameof(uploadUrl));
            Name = Guard.AgainstNullOrEmpty(serverFilePath, nameof(serverFilePath));
        }

        public string Name { get; }

        public bool IsValid => true;

        public Position GetPosition()
        {
            return Call("GET", FileUrl(), null);
        }

        public Position Transfer(byte[] bytes, long offset, bool isLast)
        {
            return Call("POST", FileUrl() + "&offset=" + offset + "&last=" + (isLast ? "1" : "0"), bytes);
        }

        private string FileUrl()
        {
            return _uploadUrl + "?file=" + Uri.EscapeDataString(Name);
        }

        private static Position Call(string method, string url, byte[] bytes)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                if (bytes != null)
                {
                    request.ContentType = "application/octet-stream";
                    request.ContentLength = bytes.Length;
                    using (var body = request.GetRequestStream())
                    {
                        body.Write(bytes, 0, bytes.Length);
                    }
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.ASCII))
                {
                    return Parse(reader.ReadToEnd());
                }
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Conflict)
            {
                throw new RestransferWarningException("The upload server holds another length of [" + url + "].");
            }
            catch (WebException e)
            {
                throw new RestransferCommunicationException("Upload to [" + url + "] failed.", e);
            }
        }

        private static Position Parse(string answer)
        {
            var parts = answer.Trim().Split(';');
            return new Position(long.Parse(parts[0]), parts[1]);
        }
    }
}
