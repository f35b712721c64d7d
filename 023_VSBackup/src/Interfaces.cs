using System;
using System.Runtime.InteropServices;

namespace VSBackup
{
    [ComVisible(true)]
    public enum CopyError
    {
        General = 0,
        IncorrectUsage = 1,
    }
    [ComVisible(true)]
    public enum CopyResult
    {
        /// <summary>
        /// Use case
        /// The file was tried to be copied, however, the system is doing shatdown - CANCELLED will be raised
        /// 
        /// -CancelCopy called in GUI or CMD using "Cancel button" for CopyFile method
        /// </summary>
        Cancelled = 0,

        Success = 1,

        /// <summary>
        /// Use case
        /// 1. When file is changed(deleted) while copying is in the progress,   (COPYFILE mode)
        ///    it may happen that copy fails during the first attempt
        ///    , in this case we do it again, using OPEN EXISTING flag. 
        ///    SuccessVscs is return when the second attempt to read the locked file succeeds.
        ///    
        /// 2  If the file Exists in Snapshot but not on the server, we will raise RemovedFromDisk event with code 2
        ///    and do not retry.
        /// </summary>
        SuccessVscs = 2       
    }
    /// <summary>
    /// Dual COM interface exposed by VSBackup; clients bind to this GUID, so changing the member
    /// order or signatures breaks existing callers.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("571705e8-0509-11e0-b88e-001d60af2322")]
 
    public interface IVSBackup
    {
        /// <summary>
        /// Copies file using COPYFILE semantics.
        /// All NTFS file metadata like ACL, Encryption bit,not_content_indexed bitand other voodoo flags
        /// will be preserved. However Encrypted or non content indexed files will fail. 
        /// </summary>
        /// <param name="sourceName">Source file path</param>
        /// <param name="destinationName">Destination file path</param>
        void CopyFile(string sourceName, string destinationName);

        /// <summary>
        /// Copies a set of files to different locations.
        /// This is an optimized method of copying set of files in
        /// comparison with iteratively calling CopyFile
        /// </summary>
        /// <param name="sourceNames">Source file names</param>
        /// <param name="destinationNames">Destination file names
        /// Note! Number of source file names and destination file names must match </param>
        void CopyFiles(string[] sourceNames, string[] destinationNames);

        /// <summary>
        /// Aborts copy operation.
        /// Note, this method will ONLY cancel CopyFile and CopyFiles operation
        /// </summary>
        void CancelCopy();

        /// <summary>
        /// Pause COPY operation
        /// </summary>
        void PauseCopy();

        /// <summary>
        /// Resume operation
        /// </summary>
        void ResumeCopy();


        /// <summary>
        /// Should be used to check if the file
        /// is locked and cannot be copied with COPY operation
        /// </summary>
        /// <param name="fileName">Source file path</param>
        /// <returns>True if file is locked, otherwise false</returns>
        bool IsFileLocked(string fileName);


        /// <summary>
        /// Should be used to check if a file is located
        /// on a remote True if file is locked, otherwise false
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        bool IsFileLocal(string fileName);

        /// <summary>
        /// Copies file using BAckup semantics.
        /// This will allow to copy Encrpyted and NOT_CONTENT_INDEXED files
        /// as well.
        /// </summary>
        /// <param name="sourceName">Source file path</param>
        /// <param name="destinationName">Destination file path</param>
        void CopyFileSynch(string sourceName, string destinationName, bool overrideExist);

        /// <summary>
        /// Creates new snapshot for a given volume
        /// </summary>
        /// <param name="volume">Volume name for which snapshot should be created</param>
        /// <param name="snapshotDevice">Output paramter. Dynamic device name</param>
        /// <returns>true on success, false otherwise</returns>
        bool CreateSnapshot(string volume, out string snapshotDevice);

        /// <summary>
        /// Deletes snapshot by the given volume name
        /// </summary>
        /// <param name="volume">Volume name for which snapshot should be deleted</param>
        /// <param name="snapshotDevice">Output parameter. Dynamic device name.</param>
        /// <returns>true on success, false otherwise</returns>
        bool DeleteSnapshot(string volume, out string snapshotDevice);

    }
}
