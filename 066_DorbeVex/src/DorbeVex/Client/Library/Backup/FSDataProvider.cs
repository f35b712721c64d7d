/*
 * Supplies a tree and list view with file system content for picking backup items. Fixed and
 * network drives are the roots, and a cached set of user special folders sits under its own root
 * name. Folders are container nodes and files are terminal nodes, and each file is turned into a
 * four-column row. Drive, folder and file lookups all go through FileSystemCache, and IsValid
 * rejects paths on network drives that are not persistent or cannot be accessed.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Common;
using CalnoNo.TreeView.FSProviders;
using Integration.PInvoke.FileSystemProvider;
using VALSAFEN.SharedEverywhere;

#endregion

namespace DorbeVex.Client.Library.Backup
{
    public class FSDataProvider : Component, ITreeDataProvider
    {
        #region ITreeDataProvider

        /// <summary>
        /// Built on the first call and then reused, so the special folder paths are resolved once
        /// per provider instance and every later call returns the same collection.
        /// </summary>
        StringCollection specialNodes;
        StringCollection ITreeDataProvider.GetSpecialNodes()
        {
            if (specialNodes == null)
            {
                specialNodes = new StringCollection();
                string[] sNodes = new string[] { 
                        Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                        Environment.GetFolderPath(Environment.SpecialFolder.Favorites),
                        Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
                    };

                foreach (string path in sNodes)
                {
                    // A special folder that does not exist on this machine resolves to an empty
                    // path, so it is left out rather than shown as an empty node.
                    if (!string.IsNullOrEmpty(path))
                    {
                        specialNodes.Add(path);
                    }
                }
            }

            return specialNodes;
        }

        /// <summary>
        /// The name of the tree's root over the special folders.
        /// </summary>
        string ITreeDataProvider.GetSpecialRootNodeName()
        {
            return "Special Folders";
        }

        /// <summary>
        /// The network places the user added to the online backup set.
        /// </summary>
        List<VALSAFEN.Client.Core.Engines.Backup.NetworkConnection> ITreeDataProvider.GetNetworkLocations(string username)
        {
            // A new repository is created on each call, and only connections of the online backup
            // type are returned for the given user.
            return new VALSAFEN.Client.Core.DB.Repositories.NetworkConnectionRepository().Load(username, VALSAFEN.Client.Core.Engines.Backup.NetworkConnectionType.OnlineBackupNetConnection);
        }

        StringCollection ITreeDataProvider.GetRootNodes()
        {
            List<DriveInformation> allDrives = new List<DriveInformation>();
            // Fixed drives are added before network drives, and that order carries through to the
            // returned root names.
            allDrives.AddRange(FileSystemCache.GetDrives(DriveType.Fixed));
            allDrives.AddRange(FileSystemCache.GetDrives(DriveType.Network));

            var result = new System.Collections.Specialized.StringCollection();
            result.AddRange(allDrives.ConvertAll<string>(di => { return di.Name; }).ToArray());

            return result;
        }

        StringCollection ITreeDataProvider.GetContainerNodesFor(Object tag)
        {
            // The tag must be a string path; any other tag type fails at the cast.
            return FileSystemCache.GetDirs((string)tag);
        }

        ArrayList ITreeDataProvider.GetTerminalNodesFor(Object tag)
        {
            ArrayList result = new ArrayList();

            // The items are copied as they come into an untyped list; GetSubItemsForItem later
            // casts each one back to SmallFileInfo.
            var info = FileSystemCache.GetFileInfos((string)tag);
            foreach (var item in info)
            {
                result.Add(item);
            }

            return result;
        }

        bool ITreeDataProvider.HasContainerNodesFor(string path)
        {
            var drive = FileSystemCache.GetDrive(path);
            // A path that belongs to no known drive is treated as having no subfolders, so the
            // node shows no expander.
            if (drive == null)
            {
                return false;
            }

            return drive.HasFolders(path);
        }

        public bool IsValid(string path, out string message)
        {
            message = string.Empty;

            var drive = FileSystemCache.GetDrive(path);

            // Only network drives are screened; local paths and paths with no matching drive
            // always pass with an empty message.
            if (drive != null && drive.DriveType == DriveType.Network)
            {
                // Persistence is checked first, so a non-persistent drive reports that reason even
                // when it is also inaccessible.
                if (!drive.IsPersistent)
                {
                    message = Resources.Cannot_backup_non_persistent_network_drive;
                    return false;
                }

                if (!drive.CanAccess(path))
                {
                    message = string.Format(Resources.Cannot_backup_network_drives_which_require_authentication_format, drive.Name);
                    return false;
                }
            }

            return true;
        }

        StringCollection ITreeDataProvider.GetColumnNames()
        {
            var result = new StringCollection()
                             {
                                 Resources.lv_Name,
                                 Resources.lv_Size,
                                 Resources.lv_Type,
                                 Resources.lv_DateModified
                             };

            return result;
        }

        /// <summary>
        /// Matches against the same localized strings that GetColumnNames returns, so the widths
        /// follow the current language; any other name gets 60.
        /// </summary>
        int ITreeDataProvider.GetColumnWidth(string columnName)
        {
            if (columnName == Resources.lv_Name)
            {
                return 197;
            }
            if (columnName == Resources.lv_Size)
            {
                return 71;
            }
            if (columnName == Resources.lv_Type)
            {
                return 125;
            }
            if (columnName == Resources.lv_DateModified)
            {
                return 120;
            }

            return 60;
        }

        public DorbeVex.Client.Library.Core.Backup.NodeType GetNodeType(string path)
        {
            return FileSystemCache.GetNodeType(path);
        }

        ListViewItemData ITreeDataProvider.GetSubItemsForItem(Object item)
        {
            SmallFileInfo file = (SmallFileInfo)item;
            // The four sub-items follow the column order from GetColumnNames: name, formatted
            // size, file type from the path, and last write time. The full path is kept in Tag.
            var dataItem = new ListViewItemData(4)
            {
                SubItems = { [0] = file.Name, [1] = file.Length.ToSizeString(), [2] = FileInfoService.GetFileTypeByPath(file.FullName), [3] = file.LastWriteTime.ToString() },
                Tag = file.FullName
            };

            return dataItem;
        }

        #endregion

    }
}
