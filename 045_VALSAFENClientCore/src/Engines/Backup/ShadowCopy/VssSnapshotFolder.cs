/*
 * Represents a folder inside a shadow copy snapshot: its children are listed from the snapshot
 * while it is reported under the source path. The base is built with the original path, and
 * GetPathToEnumerate returns the snapshot path, so base enumeration walks the snapshot. Each child
 * the base creates through NewFolder or NewFile is first built as an ordinary unit at the mapped
 * source path, then wrapped in the snapshot type that keeps the snapshot path. Every enumerated
 * unit also passes through the owner's ConvertUnit, while lifecycle calls, ProtectPath and the ID
 * are forwarded to the original unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using File = Alphaleonis.Win32.Filesystem.File;
using VALSAFEN.SharedContext;

namespace VALSAFEN.Client.Core.Engines.Backup.ShadowCopy
{
    public sealed class VssSnapshotFolder : BackupsetFolder, ITemporary, IVssSnapshotDataUnit
    {
        public IVssSnapshot Owner { get; }

        public DataUnit OriginalUnit { get; }

        public VssSnapshotFolder(DataUnit originalUnit, IVssSnapshot owner)
            : this(originalUnit, owner, owner.AgainstNull("owner").GetSnapshotPath(originalUnit))
        {
        }

        public VssSnapshotFolder(DataUnit originalUnit, IVssSnapshot owner, string vssPath)
            : base(originalUnit.AgainstNull(nameof(originalUnit)).Path())
        {
            this.OriginalUnit = originalUnit.AgainstNull(nameof(originalUnit));
            this.Owner = owner.AgainstNull(nameof(owner));
            TempPath = vssPath;
        }

        public override long ID
        {
            get => base.ID;
            set
            {
                base.ID = value;
                if (OriginalUnit != null)
                    OriginalUnit.ID = value;
            }
        }


        public string TempPath { get; }

        public override string ProtectPath()
        {
            return OriginalUnit.ProtectPath();
        }

        public override void EndBackup()
        {
            OriginalUnit.EndBackup();
        }

        protected override string GetPathToEnumerate()
        {
            return TempPath;
        }

        public override IEnumerable<DataUnit> Enumerate(DataUnitEnumerationExceptionHandler failureHandler = null)
        {
            // The mapping is applied lazily by Select, so ConvertUnit runs only as each unit is
            // consumed.
            return base.Enumerate(failureHandler).Select(unit => Owner.ConvertUnit(unit));
        }

        protected override BackupsetFolder NewFolder(string longPath)
        {
            // The inner unit gets the source path for the child, and the wrapper keeps the
            // snapshot path so that its own enumeration walks the snapshot.
            return new VssSnapshotFolder((DataUnit) base.NewFolder(VssPathToSourcePath(longPath)), Owner, longPath);
        }

        protected override BackupsetFile NewFile(
            string longPath,
            long fileSize,
            DateTime modifyTimeUtc)
        {
            // The base builds the file at the source path with the size and time it was given, and
            // the wrapper then reads through the snapshot path.
            return new VssSnapshotFile(
                (DataUnit) base.NewFile(VssPathToSourcePath(longPath), fileSize, modifyTimeUtc),
                longPath);
        }

        public override bool Exists()
        {
            return Exists(TempPath);
        }

        public override void BeginBackup()
        {
            OriginalUnit.BeginBackup();
        }

        protected override string GetOriginalPath(string path)
        {
            return VssPathToSourcePath(path);
        }

        private string VssPathToSourcePath(string longPath)
        {
            return VssPathToSourcePath(longPath, Path());
        }

        private static string VssPathToSourcePath(string longPath, string rootPath)
        {
            // A bare drive root such as "C:" becomes "C:\", so that Combine gives "C:\Users"
            // rather than the drive-relative "C:Users".
            if (rootPath.Length == 2 && rootPath.EndsWith(":"))
            {
                rootPath = rootPath + Alphaleonis.Win32.Filesystem.Path.DirectorySeparatorChar;
            }
            // Only the last segment of the snapshot path is kept. For example,
            // "...\snap\Users\Docs" with root "C:\Users" maps to "C:\Users\Docs", so this works
            // only for direct children of this folder.
            var fileOrDirName = Alphaleonis.Win32.Filesystem.Path.GetFileName(longPath);
            return Alphaleonis.Win32.Filesystem.Path.Combine(rootPath, fileOrDirName);
        }
    }
}
