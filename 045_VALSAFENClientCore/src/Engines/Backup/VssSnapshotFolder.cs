/*
 * Wraps a source folder so that its contents are enumerated from a VSS snapshot while each child
 * still reports a path under the source folder. Enumeration walks TempPath. NewFolder and NewFile
 * turn each snapshot entry into a base unit on the matching source path, then wrap it again as a
 * snapshot unit that points at the snapshot entry. Enumerate passes each result through
 * Owner.ConvertUnit. ID and the backup hooks pass through to OriginalUnit.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public sealed class VssSnapshotFolder : BackupsetFolder, ITemporary, IVssSnapshotDataUnit
    {
        public IVssSnapshot Owner { get; }
        public DataUnit OriginalUnit { get; }

        public VssSnapshotFolder(DataUnit originalUnit, IVssSnapshot owner)
            : this(originalUnit, owner, Guard.AgainstNull(owner, nameof(owner)).GetSnapshotPath(originalUnit))
        {
        }

        public VssSnapshotFolder(DataUnit originalUnit, IVssSnapshot owner, string vssPath)
            : base(Guard.AgainstNull(originalUnit, nameof(originalUnit)).Path())
        {
            OriginalUnit = Guard.AgainstNull(originalUnit, nameof(originalUnit));
            Owner = Guard.AgainstNull(owner, nameof(owner));
            TempPath = vssPath;
        }

        public override long ID
        {
            get => base.ID;
            set
            {
                base.ID = value;
                if (OriginalUnit != null)
                {
                    OriginalUnit.ID = value;
                }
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
            return base.Enumerate(failureHandler).Select(unit => Owner.ConvertUnit(unit));
        }

        protected override BackupsetFolder NewFolder(string longPath)
        {
            // The recursion works this way: each subfolder is again a VssSnapshotFolder sharing
            // the same Owner, with longPath as its own TempPath.
            return new VssSnapshotFolder(base.NewFolder(VssPathToSourcePath(longPath)), Owner, longPath);
        }

        protected override BackupsetFile NewFile(string longPath, long fileSize, DateTime modifyTimeUtc)
        {
            return new VssSnapshotFile(base.NewFile(VssPathToSourcePath(longPath), fileSize, modifyTimeUtc), longPath);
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
            // A bare drive such as "C:" gets a separator appended, so Combine yields "C:\a.txt"
            // instead of the drive-relative "C:a.txt".
            if (rootPath.Length == 2 && rootPath.EndsWith(":"))
            {
                rootPath += Alphaleonis.Win32.Filesystem.Path.DirectorySeparatorChar;
            }

            // Only the last segment of the snapshot path is kept and joined to this folder's
            // source path. For example, a snapshot entry ending in \Data\a.txt, under a folder
            // whose Path() is D:\Data, gives D:\Data\a.txt.
            var nameFromSnapshot = Alphaleonis.Win32.Filesystem.Path.GetFileName(longPath);
            return Alphaleonis.Win32.Filesystem.Path.Combine(rootPath, nameFromSnapshot);
        }
    }
}
