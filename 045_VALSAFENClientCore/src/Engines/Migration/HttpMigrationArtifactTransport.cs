/*
 * Uploads one file to the URL and HTTP method given by a migration upload permission, as a
 * multipart/form-data body. BuildHead writes the permission's form fields and the file part
 * header. Send then streams the file in 64 KB chunks and closes the body with the final boundary.
 * The total length is set before writing because write buffering is off. A cancel token aborts the
 * request, and a cancelled send is rethrown as OperationCanceledException.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using Operations;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// Posts the migration artifact as a multipart form: the signed form fields first, then the file streamed
    /// chunk by chunk. The cancel token aborts the request, and a cancelled upload surfaces as
    /// <see cref="OperationCanceledException"/>.
    /// </summary>
    public class HttpMigrationArtifactTransport : Logged<HttpMigrationArtifactTransport>, IMigrationArtifactTransport
    {
        private const string ArtifactContentType = "application/octet-stream";

        /// <summary>
        /// Read the file off disk in pieces, never all at once.
        /// </summary>
        private const int BufferSize = 64 * 1024;

        /// <summary>
        /// Applied both as Timeout for getting the request stream and response, and as
        /// ReadWriteTimeout for each stream read or write; the default of 600000 ms is ten minutes.
        /// </summary>
        private readonly int _timeoutMs;

        public HttpMigrationArtifactTransport(int timeoutMs = 600000)
        {
            _timeoutMs = timeoutMs;
        }

        public void Send(GetMigrationArtifactUploadUrlResult permission, string filePath, CancellationToken cancel)
        {
            Guard.AgainstNull(permission, nameof(permission));
            Guard.AgainstNullOrEmpty(filePath, nameof(filePath));

            using (var operation = this.Operation())
            {
                // A fresh 32-hex-digit boundary per request makes it unlikely to occur inside a
                // form value or the file bytes.
                var boundary = "----valsafen" + Guid.NewGuid().ToString("N");
                var request = (HttpWebRequest)WebRequest.Create(permission.Url);
                request.Method = permission.Method;
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                // With buffering off, ContentLength must be set before GetRequestStream, and
                // exactly that many bytes must be written.
                request.AllowWriteStreamBuffering = false;
                request.Timeout = _timeoutMs;
                request.ReadWriteTimeout = _timeoutMs;

                var head = BuildHead(permission, boundary, filePath);
                var tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
                var fileInfo = new FileInfo(filePath);
                // Example: a 300-byte head, a 1,000,000-byte file and a 50-byte tail give
                // 1,000,350. The file must keep this size until the copy ends.
                request.ContentLength = head.Length + fileInfo.Length + tail.Length;

                // Disposing the registration when the block exits stops a late cancel from
                // aborting a request that has already finished.
                using (cancel.Register(request.Abort))
                {
                    try
                    {
                        using (var postStream = request.GetRequestStream())
                        {
                            postStream.Write(head, 0, head.Length);
                            using (var fileStream = fileInfo.OpenRead())
                            {
                                var buffer = new byte[BufferSize];
                                int read;
                                while ((read = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    // Checked between chunks, so a cancel stops the copy even
                                    // before Abort breaks the stream.
                                    cancel.ThrowIfCancellationRequested();
                                    postStream.Write(buffer, 0, read);
                                }
                            }
                            postStream.Write(tail, 0, tail.Length);
                        }

                        using (var response = (HttpWebResponse)request.GetResponse())
                        {
                            // Any status from 300 upward is treated as failure, so only 2xx is
                            // accepted.
                            if ((int)response.StatusCode >= (int)HttpStatusCode.MultipleChoices)
                            {
                                throw new BadBackupServerResponseException($"Storage answered {(int)response.StatusCode} for the migration artifact.");
                            }
                            operation.Info("Sent [{0}] byte(s) as [{1}]", fileInfo.Length, permission.ObjectName);
                        }
                    }
                    catch (WebException ex) when (ex.Status == WebExceptionStatus.RequestCanceled && cancel.IsCancellationRequested)
                    {
                        // Only an abort caused by this token is translated; other WebExceptions
                        // keep their own type.
                        throw new OperationCanceledException("The artifact gave way to a backup.", ex, cancel);
                    }
                }
            }
        }

        /// <summary>
        /// A null FormFields list yields a head with only the file part header, which ends in a
        /// blank line so the raw file bytes follow.
        /// </summary>
        private static byte[] BuildHead(GetMigrationArtifactUploadUrlResult permission, string boundary, string filePath)
        {
            var head = new StringBuilder();
            if (permission.FormFields != null)
            {
                foreach (var field in permission.FormFields)
                {
                    head.Append("--").Append(boundary).Append("\r\n");
                    head.Append("Content-Disposition: form-data; name=\"").Append(field.Name).Append("\"\r\n\r\n");
                    head.Append(field.Value).Append("\r\n");
                }
            }

            head.Append("--").Append(boundary).Append("\r\n");
            // Only the last path segment is sent, e.g. "C:\data\a.zip" becomes "a.zip".
            head.Append("Content-Disposition: form-data; name=\"file\"; filename=\"").Append(Path.GetFileName(filePath)).Append("\"\r\n");
            head.Append("Content-Type: ").Append(ArtifactContentType).Append("\r\n\r\n");

            // The UTF-8 byte count, not the character count, is what enters ContentLength.
            return Encoding.UTF8.GetBytes(head.ToString());
        }
    }
}
