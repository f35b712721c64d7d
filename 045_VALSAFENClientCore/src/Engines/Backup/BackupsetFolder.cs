using System;
using System.Collections.Generic;
using System.IO;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    /// <summary>
    /// A folder of the backup set, named by its full path; ID starts at -1. Enumerate walks the
    /// folder on disk and yields its files, those of subfolders included, as backup set files.
    /// Subclasses may enumerate another path (a snapshot) and build other units for what they find.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Path()}")]
    public class BackupsetFolder : ContainerDataUnit
    {
        public BackupsetFolder(string name)
            : base(name)
        {
            ID = -1;
        }

        public override bool Exists()
        {
            return Exists(Path());
        }

        protected static bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// The folder that is read from disk: this folder's own path.
        /// </summary>
        protected virtual string GetPathToEnumerate()
        {
            return Path();
        }

        /// <summary>
        /// The path a found item is reported under when it cannot be read.
        /// </summary>
        protected virtual string GetOriginalPath(string path)
        {
            return path;
        }

        protected virtual BackupsetFolder NewFolder(string longPath)
        {
            return new BackupsetFolder(longPath);
        }

        protected virtual BackupsetFile NewFile(string longPath, long fileSize, DateTime modifyTimeUtc)
        {
            return new BackupsetFile(longPath, fileSize, modifyTimeUtc);
        }

        /// <summary>
        /// A folder that cannot be listed is passed to the failure handler (under its original
        /// path) and skipped, so its siblings are still enumerated.
        /// </summary>
        public override IEnumerable<DataUnit> Enumerate(DataUnitEnumerationExceptionHandler failureHandler = null)
        {
            var path = GetPathToEnumerate();
            FileInfo[] files;
            DirectoryInfo[] folders;
            try
            {
                var directory = new DirectoryInfo(path);
                files = directory.GetFiles();
                folders = directory.GetDirectories();
            }
            catch (Exception e)
            {
                failureHandler?.Invoke(GetOriginalPath(path), e);
                yield break;
            }

            foreach (var file in files)
            {
                yield return NewFile(file.FullName, file.Length, file.LastWriteTimeUtc);
            }

            foreach (var folder in folders)
            {
                foreach (var unit in NewFolder(folder.FullName).Enumerate(failureHandler))
                {
                    yield return unit;
                }
            }
        }
    }
}
