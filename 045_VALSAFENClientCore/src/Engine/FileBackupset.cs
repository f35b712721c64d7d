/*
 * Collects the folders and files chosen for a backup in the order they are added, keeping
 * duplicates. Folders and Files each return a new array, so callers cannot change the internal
 * lists through them.
 */
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Engine
{
    public class FileBackupset
    {
        private readonly List<string> folders = new List<string>();
        private readonly List<string> files = new List<string>();

        public string[] Folders
        {
            get
            {
              return folders.ToArray();
            }
        }

        public void AddFolder(string folder)
        {
            folders.Add(folder);
        }

        public void AddFile(string file)
        {
            files.Add(file);
        }

        public string[] Files
        {
            get
            {
                return files.ToArray();
            }
        }
    }
}
