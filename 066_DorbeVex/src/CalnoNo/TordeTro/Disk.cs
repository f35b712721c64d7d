/*
 * Holds a disk name together with its folders and files. Each folder or file is added only when no
 * entry with the same name is already held. Both arrays stay null until the first add.
 */
using System;

namespace CalnoNo.TordeTro
{
    public class Disk
    {
        string diskName;
        Folder[] folders;
        _File[] _files;

        public Disk(string DiskName)
        {
            diskName = DiskName;
        }

        public string DiskName
        {
            get { return diskName; }
        }

        public Folder[] Folders
        {
            get { return folders; }
        }

        public _File[] Files
        {
            get { return _files; }
        }

        /// <summary>
        /// A file whose FileName equals one already held is ignored without error; otherwise the
        /// array returned by Global.Attach replaces the field.
        /// </summary>
        public void AddFile(_File file)
        {
            if (_files != null)
                foreach (_File f in _files)
                    if (f.FileName.Equals(file.FileName)) return;
            _files = (_File[])Global.Attach(_files, file, typeof(_File));
        }

        public void AddFolder(Folder folder)
        {
            if (folders != null)
                foreach (Folder f in folders)
                    if (f.FolderName == folder.FolderName) return;
            folders = (Folder[])Global.Attach(folders, folder, typeof(Folder));
        }
    }
}
