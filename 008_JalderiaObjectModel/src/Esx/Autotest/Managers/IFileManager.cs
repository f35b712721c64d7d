/*
 * Declares the datastore file and directory operations of IVmwareManager: making and removing
 * directories, finding files, summing sizes and deleting files. Each operation has an overload
 * taking datacenter, datastore and browser objects, and another taking strings that name them by
 * moref id, name or path.
 */
using System.Xml.Serialization;


using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;
using Jalderia.Common;
using Jalderia.Base;

using Jalderia.ObjectModel.Esx.Autotest.Common;




namespace Jalderia.ObjectModel.Esx.Autotest.Managers
{
    /// <summary>
    /// Represents the file manager.
    /// </summary>
    public interface IFileManager
    {
        //
        // Datastore file operations - file\directory client
        //
        void MakeDirectory(string path, IDatacenter datacenter, IDatastore datastore);

        void MakeDirectory(string path, string datacenterMorefId, string datastoreName);

        void RemoveDirectory(string path, IDatacenter datacenter, IDatastore datastore);

        void RemoveDirectory(string path, string datacenterMorefId, string datastoreName);

        string[] FindFiles(IDatastore datastore, string pattern, bool recoursively, bool directoriesOnly, IDatastoreBrowser datastoreBrowser);

        string[] FindFiles(string directoryPath, string datastoreName, string pattern, bool recoursively, bool directoriesOnly, string dsBrowserMorefId);

        /// <summary>
        /// Unlike the overload above, this one takes a single datastore directory path instead of a
        /// separate directory path and datastore name.
        /// </summary>
        string[] FindFiles(string datastoreDirectoryPath, string pattern, bool recoursively, bool directoriesOnly, string dsBrowserMorefId);

        long GetDirectorySize(IDatastore datastore, IDatastoreBrowser datastoreBrowser);

        long GetDirectorySize(string datastoreFolderPath, string dsBrowserMorefId);

        long GetFilesSize(IDatastore datastore, string[] matchPatterns, IDatastoreBrowser datastoreBrowser);

        long GetFilesSize(string datastoreFolderPath, string[] matchPatterns, string dsBrowserMorefId);

        /// <summary>
        /// Per-file failures come back through the out dictionary, whose keys and values are both
        /// strings.
        /// </summary>
        void DeleteFiles(IDatacenter datacenter, string[] remoteFilePathNames, out IDictionary<string, string> fails);

        void DeleteFiles(string dcMorefId, string[] remoteFilePathNames, out IDictionary<string, string> fails);
    }
}
