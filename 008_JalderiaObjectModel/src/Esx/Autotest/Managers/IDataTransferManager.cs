/*
 * Declares file transfer between the local machine and a datastore, as part of IVmwareManager.
 * Uploads and downloads each come in two overloads: one takes IDatacenter and IDatastore objects,
 * and the other takes strings for the datacenter inventory path and datastore name.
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
    /// Represents the data transfer manager.
    /// </summary>
    public interface IDataTransferManager
    {

        void UploadFile(string localFilePath, IDatacenter datacenter, IDatastore datastore, string remoteDirectory, string remoteFileName);

        /// <summary>
        /// Writes an in-memory byte array to a remote datastore path instead of reading a local
        /// file.
        /// </summary>
        void WriteBytesToStream(string targetServer, byte[] data, string datacenterInventoryPath, string datastoreName, string remotePath);

        /// <summary>
        /// Targets the same kind of remote path as WriteBytesToStream, but the content is a
        /// dictionary of string keys and values.
        /// </summary>
        void WritePropValuesToStream(string targetServer, IDictionary<string, string> propValues, string datacenterInventoryPath, string datastoreName, string remotePath);

        void UploadFile(string targetServer, string localFilePath, string datacenterInventoryPath, string datastoreName, string remoteDirectory, string remoteFileName);

        void DownloadFile(string remoteFilePath, IDatacenter datacenter, IDatastore datastore, string localFilePath);

        void DownloadFile(string remoteFilePath, string datacenterInventoryPath, string datastoreName, string localFilePath);



    }
}
