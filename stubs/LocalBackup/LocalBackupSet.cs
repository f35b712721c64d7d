// Stands for the backup and restore work of the local-backup ActiveX control (LocalBackupLib OCX;
// not available here), shared by the control's stand-in (AxAxLocalBackup: the wizard's Finish and
// its restore page) and its runner program (stubs/LocalBackup/Runner, which scheduled tasks start).
// A set file names its folders, one a line; its copy is a folder named after the set beside it,
// holding one folder per backed-up folder.
using System;
using System.IO;

namespace LocalBackupLib
{
    public static class LocalBackupSet
    {
        /// <summary>
        /// The folder that holds the set's copy: the set's name, beside the set file.
        /// </summary>
        public static string CopyFolder(string setFile)
        {
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(setFile)), Path.GetFileNameWithoutExtension(setFile));
        }

        /// <summary>
        /// Copies the set's folders into its copy: every file, or for an incremental backup only
        /// the files that changed since the copy was made. Gives the number of files copied.
        /// </summary>
        public static int Backup(string setFile, bool incremental)
        {
            int copied = 0;
            string target = CopyFolder(setFile);
            foreach (string folder in File.ReadAllLines(setFile))
            {
                if (folder.Length > 0)
                    copied += Copy(folder, Path.Combine(target, FolderName(folder)), incremental);
            }
            return copied;
        }

        /// <summary>
        /// Copies the set's copy back: each backed-up folder into the given folder, or to where it
        /// was backed up from when no folder is given. Gives the number of files copied.
        /// </summary>
        public static int Restore(string setFile, string folder)
        {
            int copied = 0;
            string source = CopyFolder(setFile);
            foreach (string original in File.ReadAllLines(setFile))
            {
                if (original.Length > 0)
                {
                    string name = FolderName(original);
                    copied += Copy(Path.Combine(source, name), folder.Length > 0 ? Path.Combine(folder, name) : original, false);
                }
            }
            return copied;
        }

        private static string FolderName(string folder)
        {
            return Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar));
        }

        private static int Copy(string source, string target, bool changedOnly)
        {
            int copied = 0;
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                var from = new FileInfo(file);
                var to = new FileInfo(Path.Combine(target, from.Name));
                if (changedOnly && to.Exists && to.Length == from.Length && to.LastWriteTimeUtc >= from.LastWriteTimeUtc)
                    continue;
                from.CopyTo(to.FullName, true);
                copied++;
            }
            foreach (string folder in Directory.GetDirectories(source))
                copied += Copy(folder, Path.Combine(target, Path.GetFileName(folder)), changedOnly);
            return copied;
        }
    }
}
