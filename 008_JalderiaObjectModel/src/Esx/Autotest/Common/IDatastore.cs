using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

using Jalderia.Common;
using Jalderia.Base;

using Jalderia.ObjectModel.Esx.Autotest.Managers;


namespace Jalderia.ObjectModel.Esx.Autotest.Common
{
    /// <summary>
    /// Datastore operations for the automated tests; calls go through the datacenter or datastore
    /// browser passed in, so those must belong to this datastore's server.
    /// </summary>
    public interface IDatastore : IBaseObject
    {
        //
        // datastore browser methods 
        //
        void UploadFile(string localFilePath, IDatacenter datacenter, string remoteDirectory, string remoteFileName);

        /// <summary>
        /// The datacenter identifies where the remote path is resolved; the local path is the
        /// destination on the calling machine.
        /// </summary>
        void DownloadFile(string remoteFilePath, IDatacenter datacenter, string localFilePath);

        /// <summary>
        /// Make directory on a datastore.
        /// </summary>
        /// <param name="path">A directory path. It can be a relative "/newDirectory" 
        /// or absolute "[Datastore1] /newDirectory". If it is relative path, the operation is performed on 
        /// a datastore where directories resides.
        /// </param>
        /// <param name="datacenter">A datacenter, where datastore resides. If datacenter is null, first datacenter is taken.
        /// This parameter is for future use.</param>
        void MakeDirectory(string path, IDatacenter datacenter);


        /// <summary>
        /// Removes directory by specified path from a datastore...
        /// </summary>
        /// <param name="path">
        /// A directory path. It can be a relative "/newDirectory" or absolute "[Datastore1] /newDirectory". 
        /// If it is relative path, the operation is performed on a datastore where directory resides.
        /// </param>
        /// <param name="datacenter">A datacenter, where datastore resides. If datacenter is null, first datacenter is taken.
        /// This parameter is for future use.</param>
        void RemoveDirectory(string path, IDatacenter datacenter);

        //
        // datastore datastoreBrowser methods
        //
        string[] FindFiles(string pattern, bool recoursively, bool directoriesOnly, IDatastoreBrowser datastoreBrowser);

        /// <summary>
        /// Returns a size as a long, so large datastore directories do not overflow an int.
        /// </summary>
        long GetDirectorySize(IDatastoreBrowser datastoreBrowser);

        /// <summary>
        /// Sums the sizes of files matching any of the given patterns; an empty pattern array gives
        /// no matches.
        /// </summary>
        long GetFilesSize(string[] matchPatterns, IDatastoreBrowser datastoreBrowser);

        /// <summary>
        /// Overload that names the datastore explicitly instead of using this instance.
        /// </summary>
        string[] FindFiles(IDatastore datastore, IDatastoreBrowser datastoreBrowser, string pattern, bool recoursively, bool directoriesOnly);
        
        
    }

}
