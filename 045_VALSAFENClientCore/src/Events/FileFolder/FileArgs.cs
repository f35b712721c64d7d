/*
 * Describes a file for failure and warning events and is built only through the static factories,
 * since the constructor is private. Each FromUnit overload takes path, size and modification time
 * from a different source type, and only the DataUnit overload rewrites the message so it shows
 * the mapped or protected path. Message alone stays publicly settable after creation.
 */
using System;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FileArgs
    {
        private FileArgs(string path, long size, DateTime modifyDate, string message)
        {
            Path = path;
            Size = size;
            ModifyDate = modifyDate;
            Message = message;
        }

        public string Path { get; private set; }
        public long Size { get; private set; }
        public DateTime ModifyDate { get; private set; }
        public string Message { get; set; }

        public static FileArgs FromUnit(DataUnit unit, string message = null)
        {
            message = ConvertMessage(unit, message);
            return new FileArgs(unit.GetMappedPathOrProtectedPath(), unit.Size, unit.ModificationTime, message);
        }

        /// <summary>
        /// Swaps a snapshot's temp path or a linked file's name inside the message for the
        /// displayed path; e.g. with TempPath T and displayed path P, the message "cannot open T"
        /// becomes "cannot open P". A null message is returned before any type check.
        /// </summary>
        private static string ConvertMessage(DataUnit unit, string message)
        {
            if (message == null)
            {
                return message;
            }

            if (unit is VssSnapshotFile snapshotFile)
            {
                if (snapshotFile.TempPath != null)
                {
                    return message.Replace(snapshotFile.TempPath, unit.GetMappedPathOrProtectedPath());
                }

                // A snapshot file without TempPath keeps its message and never reaches the
                // LinkedFile branch.
                return message;
            }

            if (unit is LinkedFile linkedFile)
            {
                return message.Replace(linkedFile.Name, unit.GetMappedPathOrProtectedPath());
            }

            return message;
        }

        public static FileArgs FromUnit(MSSqlBackupsetFile unit, string message = null)
        {
            return new FileArgs(unit.Path(), unit.Size, unit.ModificationTime, message);
        }

        public static FileArgs FromUnit(ServerDatabase database, string message = null)
        {
            // Falls back to the database name when DatabaseFile is null or empty.
            return new FileArgs(!string.IsNullOrEmpty(database.DatabaseFile) ? database.DatabaseFile : database.Name, database.Size, database.ModificationTime, message);
        }

        public static FileArgs FromUnit(ExchangeDatabase database, string message = null)
        {
            return new FileArgs(!string.IsNullOrEmpty(database.DatabaseFile) ? database.DatabaseFile : database.Name, database.Size, database.ModificationTime, message);
        }

        public static FileArgs Create(string path, long size, DateTime modifyDate, string message)
        {
            return new FileArgs(path, size, modifyDate, message);
        }
    }
}
