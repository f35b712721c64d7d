/*
 * Stands in for an original file unit while the file is read from a VSS snapshot copy. The unit
 * keeps the original's path as its name, so it reports the source location, but Exists, Size,
 * ModificationTimeUtc and OpenRead all work on TempPath, the file's path inside the snapshot. ID,
 * BackupOption, ProtectPath, BeginBackup and EndBackup pass through to OriginalUnit, so state set
 * during the backup lands on the source unit.
 */
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using System;
using System.IO;
using FileInfo = Alphaleonis.Win32.Filesystem.FileInfo;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public sealed class VssSnapshotFile : BackupsetFile, ITemporary, IVssSnapshotDataUnit
    {
        public DataUnit OriginalUnit { get; }
        private DateTime _modifyTimeUtc;

        public VssSnapshotFile(DataUnit originalUnit, IVssSnapshot owner)
            : this(originalUnit, Guard.AgainstNull(owner, nameof(owner)).GetSnapshotPath(originalUnit))
        {
        }

        public VssSnapshotFile(DataUnit originalUnit, string snapshotPath) : base(null)
        {
            OriginalUnit = Guard.AgainstNull(originalUnit, nameof(originalUnit));
            name = originalUnit.Path();
            TempPath = snapshotPath;
        }

        public override long ID
        {
            get => base.ID;
            set
            {
                base.ID = value;
                // The base constructor assigns ID = -1 through this override before OriginalUnit
                // is set, and this null test keeps that call from failing.
                if (OriginalUnit != null)
                {
                    OriginalUnit.ID = value;
                }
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

        public override DateTime ModificationTime
        {
            get => ModificationTimeUtc().ToLocalTime();
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// This field is separate from the base's private cache of the same name, so this getter
        /// caches the snapshot copy's size. It uses the same -1 sentinel and caches 0 with
        /// SizeIsUnknown on failure.
        /// </summary>
        private long _size = -1;

        public override long Size
        {
            get
            {
                if (_size != -1)
                {
                    return _size;
                }
                try
                {
                    string longPath = Alphaleonis.Win32.Filesystem.Path.GetLongPath(TempPath);
                    _size = new FileInfo(longPath).Length;
                }
                catch (Exception)
                {
                    // No exception logging. 
                    // Reasons: All exceptions are usual.
                    SizeIsUnknown = true;
                    _size = 0;
                }

                return _size;
            }

            set => throw new NotSupportedException("This operation is not supported");
        }

        public override BackupOption BackupOption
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
            // Opened through the long-path API on TempPath, so the locked-file
            // handling of the base class does not apply here.
            return Alphaleonis.Win32.Filesystem.File.Open(TempPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public override void EndBackup()
        {
            OriginalUnit.EndBackup();
        }

        /// <summary>
        /// Uses the same lazy scheme as the base, but the time comes from the snapshot copy and is
        /// kept in this class's own field.
        /// </summary>
        public override DateTime ModificationTimeUtc()
        {
            if (_modifyTimeUtc == default(DateTime))
            {
                _modifyTimeUtc = GetModificationTimeUtc(TempPath);
            }

            return _modifyTimeUtc;
        }
    }
}
