/*
 * Wraps an upload target in a write pipeline that packs the content into a single zip entry and
 * encrypts the zip before the bytes reach the sink supplied by the subclass's GetWriteStream.
 * GetUploadStream builds the chain and returns the zip layer, into which callers write plain
 * content. There are two chains: in one a streaming key wraps the sink itself, and in the other a
 * CryptoStream is used with a ZipCheckerStream between it and the zip. Dispose must run after all
 * content is written. It closes the layers from the zip inward, so each one flushes into the next,
 * and it tolerates errors raised while a cancellation is in effect.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using Ionic.Zip;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines;
using ICancellation = VALSAFEN.Client.Core.ICancellation;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public abstract class UploadCombinedStreamBase : Logged, IDisposable
    {
        private readonly string _cloudFileName;
        private readonly ZipLevelResolver _zipLevelResolver;
        private readonly long _sourceFileSize;
        private readonly IEncKey _encKey;
        /// <summary>
        /// These chain layers are kept so that Dispose can close each one separately; a later
        /// GetUploadStream call overwrites them.
        /// </summary>
        private ICryptoTransform _encryptor;
        private CryptoStream _cryptoStream;
        private ZipCheckerStream _zipCheckerStream;
        private Stream _zipStream;
        private Stream _envelopeStream;
        /// <summary>
        /// Records which chain GetUploadStream built, which in turn selects the disposal order.
        /// </summary>
        private bool _isStreamingChain;

        private bool _disposed;

        /// <summary>
        /// Supplies the innermost sink for the encrypted bytes; it is called once per
        /// GetUploadStream call.
        /// </summary>
        public abstract Stream GetWriteStream();

        /// <summary>
        /// Not null-checked. It is consulted only during disposal, to decide whether errors are
        /// swallowed.
        /// </summary>
        public ICancellation Cancel { get; }
        protected IUploadStream TargetCloudStream { get; }

        protected UploadCombinedStreamBase(
            DataUnit dataUnit,
            string cloudFileName,
            ZipLevelResolver zipLevelResolver,
            IEncKey encKey,
            IUploadStream targetCloudStream,
            long sourceFileSize,
            ICancellation cancel)
        {
            Cancel = cancel;
            DataUnit = Guard.AgainstNull(dataUnit, nameof(dataUnit));
            _cloudFileName = Guard.AgainstNullOrEmpty(cloudFileName, nameof(cloudFileName));
            _zipLevelResolver = Guard.AgainstNull(zipLevelResolver, nameof(zipLevelResolver));
            _encKey = Guard.AgainstNull(encKey, nameof(encKey));
            TargetCloudStream = Guard.AgainstNull(targetCloudStream, nameof(targetCloudStream));

            _sourceFileSize = sourceFileSize;
        }

        public DataUnit DataUnit { get; }

        public Stream GetUploadStream()
        {
            // Keys that can stream provide their own encrypting wrapper, so neither a CryptoStream
            // nor a zip check layer is added.
            if (_encKey is IStreamingEncKey)
            {
                _isStreamingChain = true;
                _envelopeStream = ((IStreamingEncKey)_encKey).OpenEncryptingStream(GetWriteStream(), CancellationToken.None);
                _zipStream = GetZipStream(_envelopeStream, _sourceFileSize);
                return _zipStream;
            }

            // Block-cipher path: the zip writes into the checker, the checker passes the bytes to
            // the CryptoStream, and the CryptoStream writes ciphertext to the sink.
            _encryptor = _encKey.GetEncryptor(CancellationToken.None);
            _cryptoStream = new CryptoStream(GetWriteStream(), _encryptor, CryptoStreamMode.Write);
            _zipCheckerStream = new ZipCheckerStream(_cryptoStream);
            _zipStream = GetZipStream(_zipCheckerStream, _sourceFileSize);

            return _zipStream;
        }

        private Stream GetZipStream(Stream cryptoStream, long targetSize)
        {
            // Zip64 records are allowed only for sources larger than 3.GB(). For example, a 2 GB
            // source gets Never and a 5 GB source gets AsNecessary.
            var zip64Option = targetSize > 3.GB()
                ? Zip64Option.AsNecessary
                : Zip64Option.Never;

            // The second argument keeps the underlying layer open when the zip is disposed, which
            // is why Dispose closes each layer on its own.
            var result = new ZipOutputStream(cryptoStream, true)
            {
                EnableZip64 = zip64Option,
                
                CompressionLevel = _zipLevelResolver.GetZipContainerCompressionLevel(DataUnit)
            };

            // The single entry is named after the cloud file name without its extension, so
            // "abc.dat" yields an entry named "abc".
            var zipEntry = result.PutNextEntry(Alphaleonis.Win32.Filesystem.Path.GetFileNameWithoutExtension(_cloudFileName));
            zipEntry.CompressionLevel = _zipLevelResolver.GetZipEntryCompressionLevel(DataUnit);
            var fileTime = DataUnit.ModificationTime;

            // A default modification time is not written, so the entry keeps whatever time the zip
            // library assigns.
            if (fileTime != default)
            {
                zipEntry.ModifiedTime = fileTime;
            }

            return result;
        }

        public void Dispose()
        {
            // Dispose/Finalize pattern implemented like described in
            // https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs one disposal step. OperationCanceledException is always swallowed; other errors are
        /// swallowed only when a cancel object exists and reports cancellation. Otherwise the error
        /// propagates, and the remaining steps are skipped.
        /// </summary>
        private void Dispose(Action action)
        {
            try
            {
                action();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
                if (Cancel == null || !Cancel.IsCanceled())
                {
                    throw;
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // On the finalizer path the managed streams are left untouched.
            if (!disposing)
            {
                return;
            }

            if (_isStreamingChain)
            {
                // The zip is closed first so that its trailing records pass through the encrypting
                // envelope before the envelope itself closes.
                Dispose(() => _zipStream?.Dispose());
                Dispose(() => _envelopeStream?.Dispose());
            }
            else
            {
                Dispose(() => _zipStream?.Dispose());
                // FlushFinalBlock writes the last cipher block to the sink. It must come after the
                // zip close, which emits the final zip bytes.
                Dispose(() => { _cryptoStream?.FlushFinalBlock(); _cryptoStream?.Dispose(); });
                // The optional validity check runs only after the zip has written everything into
                // the checker.
                if (Config.Instance.DoubleCheckDirectUploads) Dispose(() => _zipCheckerStream?.CheckIsZipValid());
                Dispose(() => _zipCheckerStream?.Dispose());
                Dispose(() => { _encryptor?.Dispose(); });
            }

            // This is reached only when every step completed or was swallowed, so after a rethrown
            // error a later call runs the steps again.
            _disposed = true;
        }

        /// <summary>
        /// Hook that receives the outcome of protecting the data unit; the base version does
        /// nothing.
        /// </summary>
        public virtual void ProtectCompleted(bool isProtected)
        {

        }

        ~UploadCombinedStreamBase()
        {
            Dispose(false);
        }
    }
}
