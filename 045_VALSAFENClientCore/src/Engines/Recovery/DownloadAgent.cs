/*
 * Downloads a file over HTTP, decrypts it on the fly and hands the decrypted stream to a subclass,
 * retrying failed attempts up to a configured limit. Download runs InitBeforeDownload once, then
 * loops over DownloadAndDetectMalformedFiles, which calls DownloadInternal to open the response,
 * buffering and decrypting streams and call ProcessDecryptedStream. Each failure either ends the
 * download at once, is turned into FileVersionIsMalformedException, or triggers a retry through
 * OnRecoveryRetry. Read callbacks from the crypto stream update the shared position fields and
 * raise Progress, and the recovery session's token stops the loop.
 */
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Engines.Recovery.Exceptions;
using VALSAFEN.Client.Core.Internet;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using Xceed.Zip.ReaderWriter;
using VALSAFEN.SharedEverywhere;
using PausableCryptoStream = VALSAFEN.Client.Core.Recovery.PausableCryptoStream;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public abstract class DownloadAgent : Logged
    {
        #region Events

        public event Action<DownloadProgress> Progress;

        #endregion

        #region Private vars

        private long _position;
        private long _totalPosition;
        private readonly IWebBinding _webBinding;
        private readonly CancellationToken _cancellation;
        private int _retryCounter;

        #endregion
        /// <summary>
        /// DownloadAgent constructor.
        /// </summary>
        /// <param name="downloadUrl"> An url of file to recover.</param>
        /// <param name="recoveryProcessor">Recovery control. Used to get Recovery settings and control Recovery operations.</param>
        protected DownloadAgent(string downloadUrl, IWebBinding webBinding, IRecoveryProcessor recoveryProcessor)
        {
            DownloadUrl = Guard.AgainstNullOrEmpty(downloadUrl, "downloadUrl");
            // Sets the zip library license key from an encrypted literal, but only when no key has
            // been set yet.
            if (string.IsNullOrEmpty(Licenser.LicenseKey))
            {
                Licenser.LicenseKey = StringEncryptionStrong.Decrypt("zEUxTOD/xxtRZ2Q33tr0HsNRBdl9l4uIro1DOdfLN9gNuB0DvaYRUm1ezfNFLmUqjuLvEJQm3v/S8v6rOH9kF65x8mWwXb5QOSn8bFz23aOoraEAJqV+9C4MDQOfYXTl");
            }
            
            _webBinding = webBinding;
            this.RecoveryProcessor = recoveryProcessor;
            _cancellation = recoveryProcessor?.RecoverySession.Cancellation ?? CancellationToken.None;
        }

        protected string DownloadUrl { get; }
        protected IRecoveryProcessor RecoveryProcessor { get; }
        protected IRecoveryContext Context => RecoveryProcessor?.RecoverySession.RecoveryContext;
        /// <summary>
        /// Defaults to true when there is no processor or context.
        /// </summary>
        protected bool TurnOffFailOverRecovery => Context?.TurnOffFailOverRecovery ?? true;
        
        protected virtual int DownloadBufferSize => 16384;

        protected long TotalBytes { get; set; }

        /// <summary>
        /// Main method used to stream file from zip on destination. 
        /// </summary>
        public void Download(ICryptoTransform decryptor)
        {
            if (decryptor == null)
            {
                throw new ArgumentNullException("decryptor");
            }

            InitBeforeDownload();

            while (true)
            {
                // Cancellation between attempts ends the download quietly, without an exception
                // and without the final progress report.
                if (_cancellation.IsCancellationRequested)
                {
                    return;
                }
                try
                {
                    if (DownloadAndDetectMalformedFiles(decryptor))
                    {
                        // Reports TotalBytes of TotalBytes so listeners see a completed download
                        // on success.
                        OnProgress(TotalBytes, TotalBytes);
                        break;
                    }

                    OnRecoveryRetry();
                }
                catch (Exception ex)
                {
                    // A failure during cancellation surfaces as OperationCanceledException instead
                    // of being retried.
                    _cancellation.ThrowIfCancellationRequested();
                    if (ex is OperationCanceledException ||
                        ex is System.Security.Cryptography.CryptographicException ||
                        ex is FileVersionIsMalformedException ||
                        ex is FileRecoveryFailedException)
                    {
                        throw;
                    }
                    // Exceptions flagged by IsMalformedVersionException are wrapped and end the
                    // download rather than being retried.
                    if (ex.IsMalformedVersionException())
                    {
                        throw new FileVersionIsMalformedException(ex.Message, ex);
                    }
                    OnRecoveryRetry(ex);
                }
                // After a retry OnRecoveryRetry has already zeroed both counters, so progress for
                // the next attempt starts again from zero.
                _totalPosition += _position;
            }
        }

        /// <summary>
        /// Counts retries against Config.Instance.RetryVersionRecoveryOnUnknownExceptionTimes: with
        /// a limit of 3, the first three failures reset the counters and return, and the fourth
        /// throws. The thrown type depends on the last failure: a WebException becomes
        /// FileRecoveryFailedException with a resource message, any other exception becomes
        /// FileVersionIsMalformedException, and no exception gives a bare
        /// FileRecoveryFailedException.
        /// </summary>
        private void OnRecoveryRetry(Exception exception = null)
        {
            if (_retryCounter >= Config.Instance.RetryVersionRecoveryOnUnknownExceptionTimes)
            {
                if (exception is WebException)
                {
                    throw new FileRecoveryFailedException(Resources.FileRecoveryFailed, exception);
                }
                if (exception != null)
                {
                    throw new FileVersionIsMalformedException(exception.Message, exception);
                }
                throw new FileRecoveryFailedException();
            }

            _retryCounter++;
            _totalPosition = 0;
            _position = 0;
        }

        private bool DownloadAndDetectMalformedFiles(ICryptoTransform decryptor)
        {
            Exception realException = null;
            try
            {
                // DownloadInternal() returns false if it's a decryption failure
                // In this case, if it's a mailformed file version, throw a corresponding exception
                // Also, if the original exception wasn't caught, re-throw it
                if (!DownloadInternal(decryptor, out realException) && realException != null)
                {
                    DetectMalformedFileVersionException(realException);
                    // Throwing here sends control to the catch below, which also receives any
                    // WebException or FileVersionIsMalformedException thrown by the check above.
                    throw realException;
                }
            }
            catch (Exception exception)
            {
                // Recovery failures and server changes captured from ProcessDecryptedStream are
                // rethrown as they are, ahead of any malformed-version check.
                if (realException != null &&
                (realException is FileRecoveryFailedException ||
                 realException is RecoveryServerChangedException))
                {
                    throw realException;
                }

                // When DownloadInternal itself threw, for example while opening the response,
                // realException is still null and only the caught exception is checked. If neither
                // check throws, the caught exception is rethrown.
                DetectMalformedFileVersionException(realException);
                DetectMalformedFileVersionException(exception);
                throw;
            }
            return true;
        }

        /// <summary>
        /// Ends the download for WebException and FileVersionIsMalformedException by rethrowing
        /// them, and wraps any other exception flagged by IsMalformedVersionException; null and
        /// anything else return normally.
        /// </summary>
        private static void DetectMalformedFileVersionException(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            switch (exception)
            {
                case WebException _:
                case FileVersionIsMalformedException _:
                    throw exception;
            }

            if (exception.IsMalformedVersionException())
            {
                throw new FileVersionIsMalformedException(exception.Message, exception);
            }
        }

        // Returns false, if it is a decryption failure
        protected virtual bool DownloadInternal(ICryptoTransform decryptor, out Exception realException)
        {
            // Exceptions from ProcessDecryptedStream are captured and signalled through the return
            // value, while exceptions from opening the streams propagate to the caller.
            realException = null;
            using (Stream responseStream = GetResponseStream(_cancellation))
            using (var bufferedStream = new BufferedStream(responseStream, DownloadBufferSize))
            using (var cryptoStream = new PausableCryptoStream(bufferedStream, decryptor, CryptoStreamMode.Read, _cancellation))
            {
                // The total is taken from the response stream length on every read, which also
                // refreshes TotalBytes.
                cryptoStream.OnRead += bytes => CryptoStream_OnRead(bytes, responseStream.Length);
                try
                {
                    ProcessDecryptedStream(cryptoStream);
                }
                catch (Exception exception)
                {
                    realException = exception;
                    return false;
                }
            }
            return true;
        }

        protected void OnProgress(long bytesRead, long totalBytes)
        {
            Progress?.Invoke(new DownloadProgress(bytesRead, totalBytes));
        }

        /// <summary>
        /// Reports this attempt's bytes plus _totalPosition, and keeps _position for the loop in
        /// Download.
        /// </summary>
        private void CryptoStream_OnRead(long bytesRead, long totalBytes)
        {
            TotalBytes = totalBytes;
            _position = bytesRead;
            OnProgress(bytesRead + _totalPosition, TotalBytes);
        }

        protected virtual void InitBeforeDownload()
        {
        }

        protected abstract void ProcessDecryptedStream(Stream stream);
        
        protected virtual IPingConnection GetPingConnection(string url)
        {
            return new PingConnection(url);
        }

        /// <summary>
        /// Wraps DownloadUrl in an HttpRangeStream with a ping connection and the fail-over
        /// setting, and records its length as TotalBytes before any data is read.
        /// </summary>
        protected virtual Stream GetResponseStream(CancellationToken token)
        {
            var stream = new HttpRangeStream(DownloadUrl, GetPingConnection(DownloadUrl), _webBinding, TurnOffFailOverRecovery, _cancellation);
            TotalBytes = stream.Length;
            return stream;
        }
    }
}
