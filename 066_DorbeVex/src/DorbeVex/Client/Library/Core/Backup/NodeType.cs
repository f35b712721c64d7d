namespace DorbeVex.Client.Library.Core.Backup
{
    /// <summary>
    ///     File system node type.
    /// </summary>
    public enum NodeType
    {
        /// <summary>
        ///     File.
        /// </summary>
        File,

        /// <summary>
        ///     Local folder.
        /// </summary>
        FolderLocal,

        /// <summary>
        ///     Local drive.
        /// </summary>
        DriveLocal,

        /// <summary>
        ///     Network drive.
        /// </summary>
        DriveNetwork,

        /// <summary>
        ///     Network folder. Additional network paths after \\server\share\ 
        /// </summary>
        FolderNetworkAdd,

        /// <summary>
        ///     Network folder. This type is the "sharename" folder.
        /// </summary>
        FolderNetwork,

        /// <summary>
        ///     Network folder failed to be added due to required credentials missing. This is the "sharename" folder. 
        /// </summary>
        FolderNetworkFail
    }
}
