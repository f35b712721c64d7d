using System;
using System.IO;
using System.Net;
using System.Text;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Upload
{
    /// <summary>
    /// One server file on the upload server's Restransfer page (IRestransfer.UploadUri): each
    /// piece is posted with its offset, and the server answers the length and CRC32 it then holds
    /// ("length;CRC32" in hex). A piece the server takes at another offset is a warning
    /// (RestransferWarningException), a failed call a communication error.
    /// </summary>
    public class RestransferFile : IRestransferFile
    {
        private readonly IRestransfer restransfer;

        public RestransferFile(IRestransfer restransfer, string serverFilePath)
        {
            this.restransfer = Guard.AgainstNull(restransfer, nameof(restransfer));
            ServerFilePath = Guard.AgainstNullOrEmpty(serverFilePath, nameof(serverFilePath));
        }

        public string ServerFilePath { get; }

        public string ServerFileName => ServerFilePath.Substring(ServerFilePath.LastIndexOfAny(new[] { '\\', '/' }) + 1);

        public string ServerDirectory
        {
            get
            {
                int index = ServerFilePath.LastIndexOfAny(new[] { '\\', '/' });
                return index < 0 ? string.Empty : ServerFilePath.Substring(0, index);
            }
        }

        /// <summary>
        /// The Restransfer page grows the file by the pieces written; there is nothing to reserve.
        /// </summary>
        public void Allocate(long allocateSize)
        {
        }

        public Position GetPosition()
        {
            return Call("GET", FileUrl(), null);
        }

        public Position Upload(byte[] content, long destinationOffset, bool isLast, WebExecutor executor, Func<Exception, WebExecutor.ContinueActions> canContinueCallback = null)
        {
            string url = FileUrl() + "&offset=" + destinationOffset + "&last=" + (isLast ? "1" : "0");
            return executor.Execute(url, restransfer.WebProxy, () => Call("POST", url, content), canContinueCallback);
        }

        private string FileUrl()
        {
            return restransfer.UploadUri + "?file=" + Uri.EscapeDataString(ServerFilePath);
        }

        private Position Call(string method, string url, byte[] bytes)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Proxy = restransfer.WebProxy ?? request.Proxy;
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
                    var parts = reader.ReadToEnd().Trim().Split(';');
                    return new Position(long.Parse(parts[0]), parts[1]);
                }
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Conflict)
            {
                throw new RestransferWarningException("The upload server holds another length of [" + ServerFilePath + "].");
            }
            catch (WebException e)
            {
                throw new RestransferCommunicationException("Upload to [" + url + "] failed.", e);
            }
        }
    }
}
