using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Engine;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Contracts.BackupServer.RDSS;

namespace VALSAFEN.Client.Core.Web
{
    /// <summary>
    /// Records uploaded files on the backup server (Protect: the server file each was uploaded to)
    /// and files whose content the server may already hold (ProtectByHash), and sorts the server's
    /// answers into protected, unchanged and not protected files. Subclasses adjust the file infos
    /// sent (FileProtectorMac writes the paths in Windows form).
    /// </summary>
    public class FileProtector : IFileProtector
    {
        private readonly IBackupServer _backupServer;
        private readonly IWebExecutorFactory _executorFactory;

        public FileProtector(IBackupServer backupServer, IWebExecutorFactory executorFactory)
        {
            _backupServer = Guard.AgainstNull(backupServer, "backupServer");
            _executorFactory = Guard.AgainstNull(executorFactory, "executorFactory");
        }

        public ProtectByHashResponse ProtectByHash(IEnumerable<FileEntryHash> items)
        {
            var entries = items.ToList();
            var infos = entries.Select((entry, index) =>
            {
                var info = NewProtectByHashInfo(entry);
                info.Index = index;
                return info;
            }).ToList();

            var response = new ProtectByHashResponse();
            foreach (var result in _backupServer.ProtectByHash(infos, _executorFactory.CreateExecutor()))
            {
                var entry = entries[result.Index];
                switch (result.Status)
                {
                    case ProtectByHashFileStatus.Protected:
                        response.ItemsProtected.Add(NewRecord(entry));
                        break;
                    case ProtectByHashFileStatus.Unchanged:
                        response.ItemsUnchanged.Add(NewRecord(entry));
                        break;
                    default:
                        response.ItemsNotProtected.Add(entry);
                        break;
                }
            }

            return response;
        }

        public ProtectResponse Protect(IEnumerable<ServerFileEntry> items, string serverDirectory)
        {
            var serverFiles = items.ToList();
            var infos = serverFiles.Select((serverFile, index) =>
            {
                var info = NewProtectFileInfo(serverFile);
                info.Index = index;
                info.ServerFolderPath = serverDirectory;
                return info;
            }).ToList();

            var response = new ProtectResponse();
            foreach (var result in _backupServer.Protect(infos, _executorFactory.CreateExecutor()))
            {
                var serverFile = serverFiles[result.Index];
                if (result.Status == ProtectFileStatus.Success)
                {
                    response.ProtectedItems.Add(NewRecord(serverFile.EntryHash));
                }
                else
                {
                    response.Errors.Add(new FileNotProtectedException(serverFile, result.Status, result.ErrorMessage));
                }
            }

            return response;
        }

        protected virtual ProtectByHashFileInfo NewProtectByHashInfo(FileEntryHash entry)
        {
            return new ProtectByHashFileInfo
            {
                ClientFileName = entry.Entry.FileName(),
                ClientFolderPath = entry.Entry.FolderName(),
                ClientFileSize = entry.Entry.Length,
                ClientFileMofifyDateUtc = entry.Entry.ModifiedUtc,
                ClientFileHash = entry.HashString,
                BackupType = BackupType.FileAndFoldersBackup
            };
        }

        protected virtual ProtectFileInfo NewProtectFileInfo(ServerFileEntry serverFile)
        {
            var entry = serverFile.EntryHash;
            return new ProtectFileInfo
            {
                ClientFileName = entry.Entry.FileName(),
                ClientFolderPath = entry.Entry.FolderName(),
                ClientFileSize = entry.Entry.Length,
                ClientFileMofifyDateUtc = entry.Entry.ModifiedUtc,
                ClientFileHash = entry.HashString,
                ServerFileName = serverFile.Name,
                ServerFileSize = serverFile.Size,
                ServerFileCrc = serverFile.CRC32,
                BackupType = BackupType.FileAndFoldersBackup
            };
        }

        private static IProtectRecord NewRecord(FileEntryHash entry)
        {
            return new ProtectRecord(entry.Entry.Path, entry.Entry.ModifiedUtc, entry.HashString, entry.Entry.Length, DateTime.UtcNow,
                null, null, null, null);
        }

        public class ProtectByHashResponse
        {
            public List<IProtectRecord> ItemsProtected { get; } = new List<IProtectRecord>();

            public List<IProtectRecord> ItemsUnchanged { get; } = new List<IProtectRecord>();

            public List<FileEntryHash> ItemsNotProtected { get; } = new List<FileEntryHash>();
        }

        public class ProtectResponse
        {
            public List<IProtectRecord> ProtectedItems { get; } = new List<IProtectRecord>();

            public List<FileNotProtectedException> Errors { get; } = new List<FileNotProtectedException>();
        }

        /// <summary>
        /// The server did not record an uploaded file.
        /// </summary>
        public class FileNotProtectedException : Exception
        {
            public FileNotProtectedException(ServerFileEntry serverFile, ProtectFileStatus status, string message)
                : base(string.Format("File [{0}] not protected: {1} {2}", serverFile.Entry.Path, status, message))
            {
                ServerFile = serverFile;
                Status = status;
            }

            public ServerFileEntry ServerFile { get; }

            public ProtectFileStatus Status { get; }
        }

        /// <summary>
        /// An uploaded file whose encrypted size is not a whole number of cipher blocks: the upload
        /// was cut short, so it is not sent for protection.
        /// </summary>
        public class FileNotProperlyUploadedException : FileNotProtectedException
        {
            public FileNotProperlyUploadedException(ServerFileEntry serverFile)
                : base(serverFile, ProtectFileStatus.FileNotProperlyUploaded, "size " + serverFile.Size)
            {
            }
        }
    }
}
