/*
 * Stands in for one file of a volume shadow copy snapshot while still being reported as the
 * original data unit. Existence, size, modification time and the read stream all come from the
 * snapshot path. BeginBackup, EndBackup, ProtectPath, BackupOption and the ID setter are forwarded
 * to the original unit. The name is taken from the original unit's path, so the file is listed
 * under its source location. Size and modification time are read lazily and then cached.
 */
using System;
using System.IO;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Exceptions;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Helpers;
using File = Alphaleonis.Win32.Filesystem.File;
using FileInfo = Alphaleonis.Win32.Filesystem.FileInfo;
using VALSAFEN.SharedContext;

namespace VALSAFEN.Client.Core.Engines.Backup.ShadowCopy
{
    public sealed class VssSnapshotFile : BackupsetFile, ITemporary, IVssSnapshotDataUnit
    {
        private DateTime _modifyTimeUtc;

        public DataUnit OriginalUnit { get; }

        /// <summary>
        /// The owner resolves the snapshot path for the original unit and is null-checked before
        /// that call.
        /// </summary>
        public VssSnapshotFile(DataUnit originalUnit, IVssSnapshot owner)
            : this(originalUnit, owner.AgainstNull("owner").GetSnapshotPath(originalUnit))
        {
        }

        /// <summary>
        /// -1 marks a size that has not been read yet.
        /// </summary>
        private long _size = -1;

        public VssSnapshotFile(DataUnit originalUnit, string snapshotPath)
            : base(null)
        {
            OriginalUnit = originalUnit.AgainstNull("originalUnit");
            name = originalUnit.Path();
            TempPath = snapshotPath;
        }

        public override long ID
        {
            get => base.ID;
            set
            {
                base.ID = value;
                // Keeps the original unit's ID equal to the wrapper's, so both report the same ID.
                if (OriginalUnit != null)
                    OriginalUnit.ID = value;
            }
        }

        public override bool Exists()
        {
            return Exists(TempPath);
        }

        public override void BeginBackup()
        {
            OriginalUnit.BeginBackup();
        }

        /// <summary>
        /// Всегда отдаёт локальное время (TimeKind.Local). См. комментарий в <see cref="BackupsetFile.ModificationTimeUtc"/>.
        /// </summary>
        public override DateTime ModificationTime
        {
            get => ModificationTimeUtc().ToLocalTime();
            set => throw new NotSupportedException();
        }

        public override long Size
        {
            get
            {
                // Cached after the first read; after a failure it stays 0, so the file is not read
                // again.
                if (_size != -1)
                    return _size;

                try
                {
                    // Any error reading the length, such as a missing file, marks SizeIsUnknown
                    // and reports 0 instead of throwing.
                    var snapshotPath = Alphaleonis.Win32.Filesystem.Path.GetLongPath(TempPath);
                    _size = new FileInfo(snapshotPath).Length;
                }
                catch (Exception)
                {
                    SizeIsUnknown = true;
                    _size = 0;
                }
                return _size;
            }
            set => throw new NotSupportedException("This operation is not supported");
        }

        public override Domain.BackupOption BackupOption
        {
            get => OriginalUnit.BackupOption;
            set => OriginalUnit.BackupOption = value;
        }

        public string TempPath { get; }

        public override string ProtectPath()
        {
            return OriginalUnit.ProtectPath();
        }

        public override Stream OpenRead()
        {
            // Reads from the snapshot copy, not the live file, and lets other readers share it.
            return new FileStream(TempPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public override void EndBackup()
        {
            OriginalUnit.EndBackup();
        }

        public override DateTime ModificationTimeUtc()
        {
            // The default DateTime means "not loaded"; a file whose real time equals the default
            // is read again on every call.
            if (_modifyTimeUtc == default)
            {
                _modifyTimeUtc = GetModificationTimeUtc(TempPath);
            }
            return _modifyTimeUtc;
        }
    }
}
