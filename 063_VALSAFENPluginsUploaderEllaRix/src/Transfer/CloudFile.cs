/*
 * Compresses, encrypts and writes one local data unit into an upload stream, then describes the
 * stored result for the server. Upload chains the source file through an optional single-entry
 * zip, an encryptor and a byte-counting wrapper into the given stream, and records the encrypted
 * size. ProtectInfo combines that size, the externally assigned Crc32 and the local file's
 * fingerprint into the record. Upload therefore has to complete before ProtectInfo, or the
 * reported size stays 0.
 */
using System;
using System.IO;
using System.Threading;
using Ionic.Zip;
using Ionic.Zlib;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.SharedContext.Logging;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Events.FileFolder;
using DorbeVex.ObraLio.Contracts;
using System.Security.Cryptography;
using Operations.Logger;
using VALSAFEN.Core;
using DorbeVex.Common;
using DorbeVex.Client.Library.Events;
using Operations;
using VALSAFEN.Client.Core.Settings;
using DataUnitPath = DorbeVex.Client.Library.Core.DataUnitPath;
using BackupType = VALSAFEN.Contracts.BackupServer.RDSS.BackupType;
using VALSAFEN.Plugins.Uploader.Core.Transfer;

namespace VALSAFEN.Plugins.Uploader.EllaRix.Transfer
{
    public class CloudFile : Logged<CloudFile>
    {
        private const string Aes256Extension = ".zip.aes256";

        private readonly string _cloudFolder;
        private readonly IEncKey _encKey;
        private readonly BackupType _backupType;

        public CloudFile(DataUnit localFile, string cloudFolder, IEncKey encKey, BackupType backupType)
        {
            LocalFile = localFile.AgainstNull(nameof(localFile));
            _cloudFolder = cloudFolder.AgainstNullOrEmpty(nameof(cloudFolder));
            _encKey = encKey.AgainstNull(nameof(encKey));
            _backupType = backupType;

            // When the unit has no server name, a new GUID in "N" format (32 hex digits, no
            // dashes) is used, so the file name is generated once per instance.
            NameWithoutExtension = string.IsNullOrEmpty(localFile.ServerFilenameWithoutExtension) ?
                Guid.NewGuid().ToString("N") :
                localFile.ServerFilenameWithoutExtension;
            Name = NameWithoutExtension + Aes256Extension;
        }


        public virtual bool Upload(Stream uploadStream, IEventBus eventBus, ICancellation cancellation, IFileReader fileReader)
        {
            var l = Context.I.LogManager.LogSettings.LogUploadingToTargetCloudFile ?
                ApplicationSettings.LogLevelE : LogLevel.None;

            using (var op = this.Operation($"Uploading to target cloud file: [{Name.EscapeCharsForFormatting()}]", 0, ReportLogModes.Default, l))
            {
                uploadStream.AgainstNull(nameof(uploadStream));
                eventBus.AgainstNull(nameof(eventBus));
                cancellation.AgainstNull(nameof(cancellation));
                fileReader.AgainstNull(nameof(fileReader));

                Stream dataStream = null;
                try
                {
                    dataStream = LocalFile.OpenRead();
                    long fileSize = dataStream.Length;
                    string filePath = LocalFile.Path();
                    eventBus.Event<FileStarted>().Raise(LocalFile.Path(), fileSize, FileStatus.InProgress);
                    eventBus.Event<FileStatusChanged>().Raise(LocalFile.Path(), FileStatus.InProgress);
                    eventBus.Event<BytesProgress>().Raise(filePath, 0);

                    // Data flows in this order: source bytes, optional zip, encryption, byte
                    // counting, and finally the caller's upload stream. The counter therefore
                    // measures the encrypted bytes actually sent.
                    using (var trackableStream = new DelegatingUploadStream(new UploadFileInfoExt(new UploadFileInfo { ServerFileName = Name }, _cloudFolder), uploadStream))
                    {
                        using (ICryptoTransform encryptor = _encKey.GetEncryptor(CancellationToken.None))
                        {
                            using (var cryptoStream = new CryptoStream(trackableStream, encryptor, CryptoStreamMode.Write))
                            {
                                // Compression
                                Stream zipStream = LocalFile.CanZip ? GetZipStream(cryptoStream,  fileSize) : null;
                                var targetStream = (Stream)zipStream ?? cryptoStream;

                                // The file is copied in 8 KB chunks, and after each chunk the
                                // cancellation check runs and a progress event carries the chunk's
                                // byte count.
                                byte[] bytesIn = new byte[8.KB()];
                                var reopen = false;
                                var completed = false;
                                while (!completed)
                                {
                                    try
                                    {
                                        int count;
                                        while ((count = dataStream.Read(bytesIn, 0, bytesIn.Length)) > 0)
                                        {
                                            if (cancellation.IsCanceled())
                                                return false;

                                            // Clearing the flag after a successful write allows
                                            // another reopen after later progress. Two network
                                            // failures in a row with no write in between rethrow
                                            // the error.
                                            reopen = false;
                                            targetStream.Write(bytesIn, 0, count);
                                            eventBus.Event<BytesProgress>().Raise(filePath, count);
                                        }

                                        completed = true;
                                    }
                                    catch (IOException ex)
                                    {
                                        if (!reopen && (ex.NetworkDriveNotAvailable() || ex.NetworkPathNotFound() ||
                                                        ex.UnexpectedNetworkErrorOccurred()))
                                        {
                                            op.Warn(ex.Message);
                                            // The read position is saved before closing, so the
                                            // reopened file continues where reading stopped
                                            // instead of sending bytes twice.
                                            var currentPosition = dataStream.Position;
                                            dataStream.Close();
                                            eventBus.Event<FileStatusChanged>().Raise(LocalFile.Path(), FileStatus.WaitingForNetwork);
                                            dataStream = fileReader.Open(LocalFile);
                                            dataStream.Seek(currentPosition, SeekOrigin.Begin);
                                            eventBus.Event<FileStatusChanged>().Raise(LocalFile.Path(), FileStatus.InProgress);
                                            reopen = true;
                                            continue;
                                        }
                                        throw;
                                    }
                                }

                                // The zip stream is disposed first so that its trailing entry data
                                // passes through the encryptor before FlushFinalBlock writes the
                                // final padded block; reversing the order would lose the zip
                                // trailer.
                                zipStream?.Dispose();
                                cryptoStream.FlushFinalBlock();
                            }
                        }

                        // The encrypted, possibly compressed size, which is what ProtectInfo
                        // reports as the server file size.
                        Size = trackableStream.TotalWritten;
                    }
                }
                finally
                {
                    dataStream?.Close();
                }

                return true;
            }
        }

        private Stream GetZipStream(CryptoStream cryptoStream,long targetSize)
        {
            // Zip64 extensions are turned off for sources up to 3 GB and used only when needed
            // above that. For example, a 2 GB file gets Never and a 5 GB file gets AsNecessary.
            var zip64 = targetSize <= 3.GB() ? Zip64Option.Never : Zip64Option.AsNecessary;

            // The true argument keeps the crypto stream open when the zip stream is disposed, so
            // FlushFinalBlock can still run afterwards.
            var zipOutputStream = new ZipOutputStream(cryptoStream, true) {EnableZip64 = zip64};

            ZipEntry entry = zipOutputStream.PutNextEntry(NameWithoutExtension);
            entry.CompressionLevel = CompressionLevel.Level6;

            var modifiedTime = LocalFile.ModificationTime;
            // A default timestamp is skipped so that the entry keeps the library's own time
            // instead of an empty date.
            if (modifiedTime != default(DateTime))
                entry.ModifiedTime = modifiedTime;

            return zipOutputStream;
        }

        public ProtectFileInfo ProtectInfo(string uploadPath)
        {
            uploadPath.AgainstNullOrEmpty(nameof(uploadPath));


            if (LocalFile.Fingerprint == null)
            {
                // Without a fingerprint there is no client hash, size or date to report, so
                // callers get null instead of a record.
                return null;
            }
            
            var info = new ProtectFileInfo()
            {
                ClientFileHash = LocalFile.Fingerprint.Hash,
                ClientFileMofifyDateUtc = LocalFile.Fingerprint.ModifyDateUtc,
                ClientFileSize = LocalFile.Fingerprint.FileSize,
                ClientFileName = new DataUnitPath(LocalFile.ProtectPath()).Tail,
                ClientFolderPath = _cloudFolder,
            };
            
            // The baseline ID and the baseline hash are set only when present, so new files leave
            // these fields empty.
            if (LocalFile.ID > 0)
            {
                info.ServerBaselineId = LocalFile.ID;
            }
            
            if (!String.IsNullOrEmpty(LocalFile.HashId))
            {
                info.ClientBaselineFileHash = LocalFile.HashId;
            }
            info.ServerFileName = Name;
            info.ServerFileSize = Size;
            info.ServerFileCrc = Crc32;
            // A trailing backslash is added. For example, the path "a\b" becomes "a\b\".
            info.ServerFolderPath = uploadPath + "\\";
            info.BackupType = _backupType;

            return info;
        }

        public long Size { get; private set; }
        /// <summary>
        /// Assigned from outside this class, and ProtectInfo copies whatever value it holds at that
        /// point.
        /// </summary>
        public int Crc32 { get; set; }
        public string Name { get; }
        public string NameWithoutExtension { get; }
        public DataUnit LocalFile { get; }
    }
}
