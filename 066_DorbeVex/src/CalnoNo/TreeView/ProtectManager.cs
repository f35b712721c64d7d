using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DorbeVex.Client.Library.Core;
using NBool = VALSAFEN.Client.Core.Engines.Domain.NBool;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;

namespace CalnoNo.TreeView
{
    /// <summary>
    /// The protect list of the CalnoNo tree views and lists (RecursiveFSTreeView, ExplorerTreeView,
    /// DirsAndFilesProtect), of the media filters and of ProtectListsService, under the names they
    /// call. It keeps the list in 045's ProtectManagerBase fileset; ChangeState is the base event,
    /// ChangeValue is raised with it for the views that keep two managers in step.
    /// </summary>
    public class ProtectManager : ProtectManagerCore
    {
        public event ChangeStateEventHandler ChangeValue;

        public ProtectManager()
        {
            ChangeState += (sender, e) => { if (ChangeValue != null) ChangeValue(sender, e); };
        }

        /// <summary>
        /// Set by the tree that shows the list.
        /// </summary>
        public ITreeDataProvider DataProvider { get; set; }

        /// <summary>
        /// True while AddProtectFiles adds a batch of files.
        /// </summary>
        public bool IsAddingFiles { get; private set; }

        public void AddProtectFile(string filePath)
        {
            AddProtectFile(filePath, false);
        }

        public void AddProtectDir(string folderPath)
        {
            AddProtectDir(folderPath, false);
        }

        public void AddProtectFiles(StringCollection files)
        {
            IsAddingFiles = true;
            try
            {
                foreach (string file in files)
                    AddProtectFile(file);
            }
            finally
            {
                IsAddingFiles = false;
            }
        }

        public void AddProtectDirs(StringCollection dirs)
        {
            foreach (string dir in dirs)
                AddProtectDir(dir);
        }

        public void RemoveProtectFile(string filePath)
        {
            RemoveProtectItem(filePath);
        }

        public void RemoveProtectDir(string folderPath)
        {
            RemoveProtectItem(folderPath);
        }

        public void RemoveProtectFiles(StringCollection files)
        {
            foreach (string file in files)
                RemoveProtectFile(file);
        }

        public void RemoveProtectDirs(StringCollection dirs)
        {
            foreach (string dir in dirs)
                RemoveProtectDir(dir);
        }

        /// <summary>
        /// True when the path is protected, on its own or through a protected folder above it.
        /// </summary>
        public bool IsFileProtected(string path)
        {
            return IsProtected(path);
        }

        public bool IsProtectFile(string path)
        {
            return IsProtected(path);
        }

        /// <summary>
        /// True when anything under the folder is in the list.
        /// </summary>
        public bool IsAnyProtectedFilesInside(string folderPath)
        {
            return HasFilesOrFolders(folderPath);
        }

        public bool IsAnyProtectedFilesInside(StringCollection dirs, StringCollection files)
        {
            return dirs.Cast<string>().Any(IsAnyProtectedFilesInside) || files.Cast<string>().Any(IsFileProtected);
        }

        /// <summary>
        /// The fileset's check state as a tree view mark: a partly protected folder is Indeterminate.
        /// </summary>
        public new CheckState GetCheckState(string path)
        {
            switch (base.GetCheckState(path))
            {
                case NBool.True:
                    return CheckState.Checked;
                case NBool.False:
                    return CheckState.Unchecked;
                default:
                    return CheckState.Indeterminate;
            }
        }

        /// <summary>
        /// The files put in the list one by one.
        /// </summary>
        public List<string> ProtectedFilesNotSorted
        {
            get { return IncludedFiles.ToList(); }
        }

        /// <summary>
        /// The folders put in the list.
        /// </summary>
        public List<string> ProtectedDirsNotSorted
        {
            get { return IncludedDirs.ToList(); }
        }

        public static string SeppAdd(string path)
        {
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }

        public static string SeppRemove(string path)
        {
            return path.TrimEnd(Path.DirectorySeparatorChar);
        }
    }
}
