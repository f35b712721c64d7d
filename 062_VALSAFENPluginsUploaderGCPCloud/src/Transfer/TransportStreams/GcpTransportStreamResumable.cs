/*
 * Uploads one file to Google Cloud Storage through the resumable upload protocol, sending the data
 * chunk by chunk as the chunked base stream hands it over. The first chunk opens the upload
 * session with a POST, and the Location header of that response becomes the target of every chunk
 * PUT. Each PUT carries a Content-Range based on TotalWritten. Its response is checked for the
 * confirmed size and a running MD5 before TotalWritten advances. A failed part is retried from the
 * same buffer, and for web errors other than lookup, connect and timeout failures it is retried
 * with half as many 256 KB buffers per request. The final 200 OK response supplies the server
 * hashes that ValidateTransportHash compares with the local CRC32C.
 */
using Operations;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Plugins.Uploader.Core.Transfer;
using VALSAFEN.Plugins.Uploader.Core.Transfer.ChunkedStream;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;
using VALSAFEN.Plugins.Uploader.GCPCloud.Exceptions;
using VALSAFEN.SharedEverywhere;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace VALSAFEN.Plugins.Uploader.GCPCloud.Transfer.TransportStreams
{
    public class GcpTransportStreamResumable : ChunkedStreamBase
    {
        /// <summary>
        /// The status the resumable protocol returns for an accepted part of an unfinished upload;
        /// it confirms the received range.
        /// </summary>
        private const HttpStatusCode ResumeIncomplete = (HttpStatusCode)308;

        private readonly IBackupSession _session;
        private readonly IUploadSizeLimitCalculator _uploadSizeLimitCalculator;
        /// <summary>
        /// Retry count, first delay and delay multiplier are read once when the stream is built and
        /// are used both for opening the session and for sending chunks.
        /// </summary>
        private readonly int _retriesLimit = ApplicationSettings.DirectUploadRetries;
        private readonly int _retryDelayMs = ApplicationSettings.DirectUploadRetriesFirstDelayMs;
        private readonly double _retryDelayMultiplier = ApplicationSettings.DirectUploadRetriesDelayMultiplier;

        /// <summary>
        /// The session-start response; once set it is never replaced, so a stream opens one upload
        /// session and sends all later chunks to its Location.
        /// </summary>
        private WebResponse _resumableResponse;
        /// <summary>
        /// Running MD5 of every byte the server has confirmed. Each part is hashed on a clone, and
        /// only a confirmed part replaces this field, so a failed part leaves the hash at the last
        /// confirmed offset.
        /// </summary>
        private MD5Calculator _md5Calculator = new MD5Calculator();

        // chunk responses
        private Dictionary<string, string> _transportHashes; // filled on response

        #region Resumable

        /// <summary>
        /// Needs InitResumableRequest to have stored a response first; the value is the session URI
        /// that every chunk PUT is sent to.
        /// </summary>
        private string UploadLocation => _resumableResponse.Headers["location"];

        public GcpTransportStreamResumable(
            UploadFileInfoExt uploadFileInfo,
            DataBufferFactory dataBufferFactory,
            IUploadSizeLimitCalculator uploadSizeLimitCalculator,
            IBackupSession session,
            CancellationToken forceCancel,
            ManualResetEventSlim pauseUploadEvent) :
            base(uploadFileInfo, dataBufferFactory, session?.Throttler, forceCancel, pauseUploadEvent, uploadSizeLimitCalculator)
        {
            _session = Guard.AgainstNull(session, "session");
            _uploadSizeLimitCalculator = Guard.AgainstNull(uploadSizeLimitCalculator, nameof(_uploadSizeLimitCalculator));
        }

        /// <summary>
        /// Sends one chunk of the file and returns whether the server accepted all of it. Opening
        /// the session is retried separately, so a chunk failure does not start a new session. The
        /// chunk goes out in parts of step buffers, starting with the whole chunk. Both
        /// bufferOffset and step live outside the retried lambda, so each retry resumes at the part
        /// that failed, using the step that CalcLowerStep chose.
        /// </summary>
        protected override bool SendNextChunk(DataChunk chunk, bool isLastChunk)
        { using (this.Operation())
            {
                Guard.AgainstNull(chunk, nameof(chunk));

                // Called for every chunk, but InitResumableRequest returns at once after its first
                // success.
                MultipliedRetry.Retry(
                    "initialize resumable request",
                    new MultipliedPause(_retryDelayMs, _retryDelayMultiplier, _session.SessionCancellation),
                    _retriesLimit,
                    InitResumableRequest,
                    this.UploadFileInfo.UploadFileInfo.UploadUrl,
                    _session.BackupTerminationToken);



                var bufferOffset = 0;
                var buffersCount = chunk.BuffersCount;
                var step = buffersCount;

                return MultipliedRetry.Retry(
                    "sending next chunk to the Resumable GCP Stream",
                    new MultipliedPause(_retryDelayMs, _retryDelayMultiplier, _session.SessionCancellation),
                    _retriesLimit,
                    () =>
                    {
                        var sent = false;
                        for (var buffer = bufferOffset; buffer < buffersCount; buffer += step)
                        {
                            // Only the final part of the last chunk announces the total size.
                            // Example: 8 buffers with step 4 sends parts at 0 and 4, and only the
                            // part at 4 gives 4 + 4 < 8 as false.
                            var isLastPortionOfBuffers = isLastChunk
                                                         && !(buffer + step < buffersCount);

                            try
                            {
                                sent = SendChunkPart(chunk, buffer, step, isLastPortionOfBuffers);
                            }
                            catch (Exception e)
                            {
                                // Reports the failed request size to the shared calculator (step 4
                                // reports 1 MB); the package reads UploadSizeLimit from the same
                                // calculator.
                                _uploadSizeLimitCalculator.Failed(step * IntExtensions.KB(256));

                                // A checksum mismatch is rethrown as it is, and the retry
                                // predicate passed below stops further retries for it.
                                if (e is CheckSumMismatchException)
                                    throw;

                                var we = new GcpWebException($"Chunk sending failed. Chunk size: 256Kb * {step} = {(IntExtensions.KB(256) * step).ToSizeString()}.", e);

                                // save successful offset
                                bufferOffset = buffer;
                                // The step is lowered after the failing buffer is recorded, and
                                // the next retry starts at that buffer with the new step;
                                // TotalWritten has already advanced for the parts before it.
                                step = this.CalcLowerStep(step, e);
                                throw we;
                            }

                            // A refused part leaves TotalWritten where it was, so no later part may follow it.
                            if (!sent)
                            {
                                return false;
                            }
                        }
                        return sent;
                    },
                    this.UploadFileInfo.UploadFileInfo.UploadUrl,
                    _session.BackupTerminationToken,
                    (retry, exception) => !(exception is CheckSumMismatchException) //that retry is not useful yet if checksum mismatches
                );
            }
        }

        /// <summary>
        /// Picks the number of 256 KB buffers per request after a failed part. Only a WebException
        /// whose status is not name resolution, connect or timeout halves the step, with integer
        /// division: 8 becomes 4 and 3 becomes 1. A step of 1 never changes. Unreachable-network
        /// errors, confirmed size mismatches and all other exceptions keep the step.
        /// </summary>
        private int CalcLowerStep(int step, Exception e)
        { using (this.Operation())
            {
                if (step == 1)
                {
                    return 1;
                }

                switch (e)
                {
                    // no connection
                    case WebException we
                        when (we.Status == WebExceptionStatus.NameResolutionFailure
                              || we.Status == WebExceptionStatus.ConnectFailure
                              || we.Status == WebExceptionStatus.Timeout):
                        Operations.Operation.Current.Debug($"Saving the same chunk step {step} because of the {we.Status} network error.");
                        return step;
                    case WebException _:
                        Operations.Operation.Current.Debug($"Lowering the chunk step from {step} to {step / 2}.");
                        return step / 2;
                    // Example with step 4: the next lower step would end 2 × 256 KB = 512 KB
                    // before SentOffset, and the step is kept when the server has already
                    // confirmed beyond that point; otherwise the default below also keeps it.
                    case ConfirmedSizeMismatchException csm when csm.SentOffset - step * IntExtensions.KB(256) + step / 2 * IntExtensions.KB(256) < csm.ServerOffset:
                        Operations.Operation.Current.Debug("Saving the same chunk step because the already accepted server offset is more than the next lower step offset.");
                        return step;
                }

                Operations.Operation.Current.Debug("Saving the same chunk step because of the unknown error.");
                return step;
            }
        }

        /// <summary>
        /// Sends buffers bufferOffset up to bufferOffset + buffersCount of the chunk in one PUT. It
        /// returns false when CheckChunkResponse sees a status other than 200 or 308. The MD5 is
        /// extended on a clone, so the stream's confirmed state changes only when
        /// CheckChunkResponse accepts the part, and only then is the calculator told the request
        /// size.
        /// </summary>
        private bool SendChunkPart(DataChunk chunk, int bufferOffset, int buffersCount, bool isLastChunk)
        { using (this.Operation())
            {
                var md5 = _md5Calculator.Clone();
                var chunkRequest = InitChunkRequest(chunk, bufferOffset, buffersCount, isLastChunk);

                var chunkSize = 0;
                WebResponse chunkResponse;
                using (var chunkActualStream = chunkRequest.GetRequestStream())
                {
                    if (chunkActualStream == null)
                    {
                        var ex = new GcpWebException("Chunk sending failed. Transport stream is null.");
                        throw Operations.Operation.Current.ErrorEx(ex);
                    }

                    try
                    {
                        foreach (var chunkPart in chunk.Read(bufferOffset, buffersCount))
                        {

                            // BytesUploaded is raised for each written piece before the server
                            // confirms it, so a failed and resent part raises the event again for
                            // the same bytes.
                            chunkActualStream.Write(chunkPart.Data, 0, chunkPart.Length);
                            this._session.Bus.Event<BytesUploaded>().Raise(chunkPart.Length);
                            md5.ContinueHash(chunkPart.Data, 0, chunkPart.Length);

                            chunkSize += chunkPart.Length;

                            //BadInternetSimulator
                            if (chunkSize % IntExtensions.KB(256) == 0 && BadInternetSimulator.IsChunkFailed(chunkSize))
                            {
                                throw new GcpWebException($"Chunk sending failed. Bad Internet Simulator. Written: {chunkSize}.");
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //stop outstanding request
                        chunkRequest.Abort();
                        throw;
                    }
                    finally
                    {
                        chunkActualStream.Close();
                    }
                }


                //get response
                try
                {
                    chunkResponse = chunkRequest.GetResponse();
                }
                //I have to catch it because it contains the response
                catch (WebException we)
                {

                    // If the exception carries no response, the part fails with a GcpWebException
                    // and no size or MD5 check takes place.
                    chunkResponse = we.Response;
                    if (chunkResponse == null)
                    {
                        throw Operations.Operation.Current.ErrorEx(new GcpWebException("Chunk sending failed. Chunk response is null.", we));
                    }
                }

                using (chunkResponse)
                {
                    if (!CheckChunkResponse(chunkResponse, chunkSize, md5))
                    {
                        return false;
                    }
                }

                _uploadSizeLimitCalculator.Succeeded(buffersCount * IntExtensions.KB(256));
                return true;
            }
        }

        private WebRequest InitChunkRequest(DataChunk chunk, int bufferOffset, int buffersCount, bool isLastChunk)
        { using (this.Operation())
            {
                var chunkSize = chunk.GetSize(bufferOffset, buffersCount);

                var chunkRequest = WebRequest.Create(UploadLocation);
                if (chunkRequest == null)
                {
                    throw Operations.Operation.Current.ErrorEx(new GcpWebException("Chunk sending failed. Chunk request is null."));
                }

                chunkRequest.ContentType = "application/octet-stream";
                chunkRequest.Method = "PUT";

                chunkRequest.Headers["Content-Range"] = isLastChunk
                    ? $"bytes {TotalWritten}-{TotalWritten + chunkSize - 1}/{TotalWritten + chunkSize}"
                    : $"bytes {TotalWritten}-{TotalWritten + chunkSize - 1}/*";

                chunkRequest.Timeout = Config.Instance.DirectUploadTimeoutMs;

                return chunkRequest;
            }
        }

        /// <summary>
        /// Accepts a part only when the server answers 200 (upload complete) or 308 (more data
        /// expected), and only if the confirmed size and MD5 match what was sent.
        /// </summary>
        private bool CheckChunkResponse(WebResponse chunkResponse, int contentSize, MD5Calculator md5Calculator)
        {
            if (chunkResponse == null)
            {
                throw new GcpWebException("Chunk sending failed. Chunk response is null.");
            }

            bool success = false;

            var webResponse = (HttpWebResponse)chunkResponse;
            string serverMd5 = null;
            long? serverSize = null;

            switch (webResponse.StatusCode)
            {
                // A 200 response ends the upload: the server's hashes are kept for
                // ValidateTransportHash, and its Base64 MD5 is converted to hex for comparison
                // with the local hash.
                case HttpStatusCode.OK:
                    //get GCP hashes

                    _transportHashes = GcpTransportStreamRegular.GetGcpHashes(webResponse);
                    serverMd5 = MD5Calculator.ToHex(Convert.FromBase64String(_transportHashes["md5"]), false);
                    success = true;
                    break;
                // A 308 response reports the confirmed range in the Range header, and the text
                // after the dash is the last byte offset the server holds, so "bytes=0-1310719"
                // gives 1310719.
                case ResumeIncomplete:
                    serverMd5 = webResponse.Headers["X-Range-MD5"];

                    var bytes = webResponse.Headers["Range"].Split('-');
                    serverSize = long.Parse(bytes[1]);

                    success = true;
                    break;
            }

            // Example: TotalWritten 1048576 and a 262144-byte part give an end offset of 1310719,
            // which must equal the server's last offset. A lower server offset throws
            // ConfirmedSizeMismatchException, which the retry loop may retry. A higher one throws
            // CheckSumMismatchException, which stops the retries. After a 200 response serverSize
            // stays null and this check is skipped.
            var contentEndOffset = TotalWritten + contentSize - 1;

            if (serverSize.HasValue && serverSize.Value != contentEndOffset)
            {
                if (serverSize < contentEndOffset)
                {
                    throw ConfirmedSizeMismatchException.New(contentEndOffset, serverSize.Value);
                }

                if (serverSize > contentEndOffset)
                {
                    throw new CheckSumMismatchException(
                        $"Server size does not match the size of the sent data. Server size: {serverSize}. Sent size: {TotalWritten + contentSize - 1}.");
                }
            }

            if (success)
            {
                // Because the calculator was cloned from the confirmed one, the local hash covers
                // every byte from the start of the upload, not just this part.
                if (!md5Calculator.ValidateHash(serverMd5))
                {
                    throw new CheckSumMismatchException("Server MD5 does not match the MD5 of the sent data.");
                }

                // TotalWritten advances only here, so a refused or failed part is resent with the
                // same Content-Range start.
                IncrementWritten(contentSize);

                // save current md5 calculator
                _md5Calculator = md5Calculator;
            }
            else
            {
                // Any other status is logged, and the method returns false without advancing
                // TotalWritten or replacing the MD5.
                Operations.Operation.Current.Error(
                    $"Cannot confirm chunk: Response {webResponse.StatusCode}: {webResponse.StatusDescription}.");
            }

            return success;
        }

        /// <summary>
        /// Opens the resumable session at most once per stream with an empty POST marked
        /// x-goog-resumable: start, and the response's Location becomes UploadLocation. Once a
        /// response is stored, later calls return immediately, so the retries in SendNextChunk
        /// never open a second session.
        /// </summary>
        private void InitResumableRequest()
        {
            if (_resumableResponse != null)
            {
                return;
            }

            using (this.Operation())
            {
                var request = WebRequest.Create(this.UploadFileInfo.UploadFileInfo.UploadUrl);
                request.ContentType = "application/octet-stream";
                request.Headers["x-goog-resumable"] = "start";
                request.Method = "POST";
                request.ContentLength = 0;
                request.Timeout = Config.Instance.DirectUploadInitialRequestTimeoutMs;

                // The as cast yields null for a non-HTTP response, and that case is reported as a
                // GcpWebException.
                _resumableResponse = request.GetResponse() as HttpWebResponse;
                if (_resumableResponse != null)
                {
                    // Closing the body gives the connection back; the headers stay readable for UploadLocation.
                    _resumableResponse.GetResponseStream().Close();
                    return;
                }
                var we = new GcpWebException("Cannot get response from GCP. Resumable request is null.");
                throw Operations.Operation.Current.ErrorEx(we);
            }
        }
        #endregion

        /// <summary>
        /// Can run only after a 200 response has stored the server hashes. It then requires a
        /// crc32c entry, equal chunk and raw byte counts in the base stream, and an exact ordinal
        /// match between the local CRC32C and the server's value. Every failure except the
        /// unfinished-stream case throws CheckSumMismatchException.
        /// </summary>
        public override void ValidateTransportHash()
        {
            using (this.Operation())
            {
                if (_transportHashes == null)
                {
                    throw new InvalidOperationException("Cannot validate unfinished stream");
                }

                if (!_transportHashes.TryGetValue("crc32c", out var gcpCrc32C))
                {
                    throw new CheckSumMismatchException("GCP does not provide CRC32C hash.");
                }

                if (TotalWritten != TotalRawWritten)
                {
                    var rawSizeMismatchMessage =
                        $"Size of the Raw Data does not match the size of the Chunks data. \r\n" +
                        $"Raw size: {this.TotalRawWritten}. " +
                        $"\r\nChunks size: {this.TotalWritten}.";

                    throw Operations.Operation.Current.ErrorEx(new CheckSumMismatchException(rawSizeMismatchMessage));
                }

                // The comparison is ordinal, so both strings must use the same encoding and the
                // same letter case to count as equal.
                if (string.Compare(GetFinalCrc32C(), gcpCrc32C, StringComparison.Ordinal) != 0)
                {
                    throw Operations.Operation.Current.ErrorEx(
                        new CheckSumMismatchException("GCP CRC32C does not match the CRC32C of the sent data."));
                }
            }
        }
    }
}
