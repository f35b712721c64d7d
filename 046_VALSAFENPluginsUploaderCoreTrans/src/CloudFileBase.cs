/*
 * Streams one local file to a cloud target as a single-entry zip archive that is encrypted on the
 * way out. Bytes read from the local file go into a ZipOutputStream, then through ZipCheckerStream
 * and a CryptoStream built from the encryption key, and finally into the upload stream's
 * delegating stream. A network read error on the source is survived by reopening the file and
 * seeking back to where reading stopped. After Upload has run, Size holds the byte count the
 * upload stream reports as written. GetProtectInfo combines that count, the Crc32 set from outside
 * and the local file's fingerprint into the record sent to the backup server.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using Ionic.Zip;
using Ionic.Zlib;
using Operations;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Engines;
using ICancellation = VALSAFEN.Client.Core.ICancellation;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Contracts.BackupServer.RDSS;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using VALSAFEN.SharedEverywhere;
using DorbeVex.ObraLio.Contracts;
using Path = Alphaleonis.Win32.Filesystem.Path;
using DataUnitPath = DorbeVex.Client.Library.Core.DataUnitPath;
using static DorbeVex.Common.IOExceptionExtensions;
using BackupType = VALSAFEN.Contracts.BackupServer.RDSS.BackupType;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public class CloudFileBase : Logged<CloudFileBase>
    {
        private readonly IEncKey _encKey;
        private readonly DataUnit _localFile;
        private readonly BackupType _backupType;
        private readonly string _uploadPhysicalPath;

        private readonly ZipLevelResolver _zipLevelResolver = new ZipLevelResolver();
        /// <summary>
        /// Files below this size (1 MB) log only the finish of the upload operation; larger ones
        /// log both start and finish.
        /// </summary>
        private readonly long _minSizeForFullLog = IntExtensions.MB(1);

        public CloudFileBase(DataUnit localFile, string cloudFileName, string uploadPhysicalPath, IEncKey encKey, BackupType backupType)
        {
            _localFile = Guard.AgainstNull(localFile, nameof(localFile));
            _encKey = Guard.AgainstNull(encKey, nameof(encKey));
            _uploadPhysicalPath = Guard.AgainstNullOrEmpty(uploadPhysicalPath, nameof(uploadPhysicalPath));
            _backupType = backupType;
            Name = cloudFileName;
        }

        /// <summary>
        /// Returns true whenever it returns at all; failures, including cancellation checked
        /// between buffers, surface as exceptions.
        /// </summary>
        public bool Upload(IUploadStream uploadStream, IEventBus eventBus, ICancellation cancellation, IFileReader fileReader)
        {
            using var operation = this.Operation($"Uploading to target cloud file: [{Name.EscapeCharsForFormatting()}]", 0, _localFile.Size < _minSizeForFullLog ? Operations.ReportLogModes.LogFinishOnly : Operations.ReportLogModes.LogBoth, UploadLogLevel);

            Guard.AgainstNull(uploadStream, nameof(uploadStream));
            Guard.AgainstNull(eventBus, nameof(eventBus));
            Guard.AgainstNull(cancellation, nameof(cancellation));
            Guard.AgainstNull(fileReader, nameof(fileReader));

            // Declared outside the try so the finally block closes whichever stream is current,
            // including one reopened by the retry path.
            System.IO.Stream localFileStream = null;

            try
            {
                localFileStream = _localFile.OpenRead();
                long size = localFileStream.Length;
                string filePath = _localFile.Path();

                using (var encryptor = _encKey.GetEncryptor(CancellationToken.None))
                {
                    using (var cryptoStream = new CryptoStream(uploadStream.AsDelegatingStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (var zipCheckerStream = new ZipCheckerStream(cryptoStream))
                        {
                            using(var zipStream = GetZipStream(zipCheckerStream, size))
                            {
                                // Copies in 8 KB chunks and raises BytesProgress with the local
                                // path and the chunk length after each chunk reaches the zip
                                // stream.
                                var buffer = new byte[IntExtensions.KB(8)];
                                var retry = false;
                                int lengthRead;

                                // The outer loop exists only to resume the copy after a
                                // recoverable read error; reaching the end of the file breaks out
                                // of it.
                                while (true)
                                {
                                    try
                                    {
                                        while ((lengthRead = localFileStream.Read(buffer, 0, buffer.Length)) > 0)
                                        {
                                            cancellation.ThrowIfCancellationRequested();
                                            // A successful chunk clears the flag, so each network
                                            // error gets one reopen; a second error with no
                                            // successful chunk in between is rethrown.
                                            retry = false;
                                            zipStream.Write(buffer, 0, lengthRead);
                                            eventBus.Event<BytesProgress>().Raise(filePath, lengthRead);
                                        }

                                        break;
                                    }
                                    catch (System.IO.IOException e)
                                    {
                                        // Only the three network kinds of IOException are retried;
                                        // any other IOException, or a repeat before progress,
                                        // propagates.
                                        if (retry || (!e.NetworkDriveNotAvailable() && !e.NetworkPathNotFound() && !e.UnexpectedNetworkErrorOccurred()))
                                            throw;

                                        operation.Warn(e.Message);

                                        // Saves the read offset before closing, so the reopened
                                        // stream continues where the old one stopped instead of
                                        // feeding bytes into the archive twice.
                                        var pos = localFileStream.Position;
                                        localFileStream.Close();

                                        // Listeners see WaitingForNetwork while the file is
                                        // reopened through fileReader, and InProgress once the
                                        // seek has succeeded.
                                        eventBus.Event<FileStatusChanged>().Raise(_localFile.Path(), FileStatus.WaitingForNetwork);

                                        localFileStream = fileReader.Open(_localFile);
                                        localFileStream.Seek(pos, System.IO.SeekOrigin.Begin);

                                        eventBus.Event<FileStatusChanged>().Raise(_localFile.Path(), FileStatus.InProgress);

                                        retry = true;
                                    }
                                }

                                // The zip must be finished before the final cipher block:
                                // disposing it writes the archive's trailing records into
                                // cryptoStream, which stays open because GetZipStream passes
                                // leaveOpen as true.
                                zipStream?.Dispose();

                                // Pads and writes the last encrypted block; without it the tail of
                                // the archive would never reach the upload stream.
                                cryptoStream.FlushFinalBlock();

                                // Optional check, switched by configuration, that the bytes that
                                // passed through ZipCheckerStream form a valid zip.
                                if (Config.Instance.DoubleCheckDirectUploads)
                                    zipCheckerStream.CheckIsZipValid();
                            }
                        }
                    }
                }

                // This is the compressed and encrypted byte count, not the local file size; it
                // stays 0 if Upload throws.
                Size = uploadStream.TotalWritten;
            }
            finally
            {
                localFileStream?.Close();
            }

            return true;
        }

        /// <summary>
        /// Despite the parameter name, Upload passes in the ZipCheckerStream that wraps the crypto
        /// stream.
        /// </summary>
        private System.IO.Stream GetZipStream(System.IO.Stream cryptoStream, long targetSize)
        {
            // Zip64 follows the local file size: a 4 GB file gets Zip64Option.Always, a 2 GB file
            // gets Never.
            var zip64 = targetSize > IntExtensions.GB(3)
                ? Zip64Option.Always
                : Zip64Option.Never;

            var zipStream = new ZipOutputStream(cryptoStream, true) { EnableZip64 = zip64, CompressionLevel = _zipLevelResolver.GetZipContainerCompressionLevel(_localFile) };

            // The entry is named after the cloud file name without its extension, so a name
            // "data.bin" gives an entry "data".
            var zipEntry = zipStream.PutNextEntry(Path.GetFileNameWithoutExtension(Name));
            zipEntry.CompressionLevel = _zipLevelResolver.GetZipEntryCompressionLevel(_localFile);

            // A default modification time is not copied onto the entry.
            var modTime = _localFile.ModificationTime;

            if (modTime!= default)
                zipEntry.ModifiedTime = modTime;

            return zipStream;
        }

        /// <summary>
        /// Returns null when the local file has no fingerprint, and CommitPackage then leaves that
        /// file out of the server commit.
        /// </summary>
        public ProtectFileInfo GetProtectInfo()
        {
            if (_localFile.Fingerprint == null)
                return null;

            var result = new ProtectFileInfo
            {
                ClientFileHash = _localFile.Fingerprint.Hash,
                ClientFileMofifyDateUtc = _localFile.Fingerprint.ModifyDateUtc,
                ClientFileSize = _localFile.Fingerprint.FileSize,
                ClientFileName = new DataUnitPath(_localFile.ProtectPath()).Tail,
                ClientFolderPath = Path.GetDirectoryName(_localFile.GetMappedPathOrProtectedPath())
            };

            // The baseline id and baseline hash are set only when the local file has a positive ID
            // or a non-empty HashId.
            if (_localFile.ID > 0)
                result.ServerBaselineId = _localFile.ID;

            if (!string.IsNullOrEmpty(_localFile.HashId))
                result.ClientBaselineFileHash = _localFile.HashId;

            result.ServerFileName = Name;
            result.ServerFileSize = Size;
            result.ServerFileCrc = Crc32;
            // The folder path ends in exactly one backslash, whether it had none or several.
            result.ServerFolderPath = _uploadPhysicalPath.TrimEnd('\\') + "\\";
            result.BackupType = _backupType;

            return result;
        }

        public long Size { get; private set; }
        /// <summary>
        /// CommitPackage sets this from the zip entry's CRC before it calls GetProtectInfo.
        /// </summary>
        public int Crc32 { get; set; }
        public string Name { get; }
        public DataUnit LocalFile => _localFile;
        /// <summary>
        /// Upload operations log at ApplicationSettings.LogLevelE only while the
        /// LogUploadingToTargetCloudFile setting is on; otherwise they log at LogLevel.None.
        /// </summary>
        private static readonly global::Operations.Logger.LogLevel UploadLogLevel = Context.I.LogManager.LogSettings.LogUploadingToTargetCloudFile ? ApplicationSettings.LogLevelE : global::Operations.Logger.LogLevel.None;
    }
}
