namespace VALSAFEN.Client.Core.Engines.Backup
{
    /// <summary>
    /// Kinds of node in the file tree, local and network.
    /// </summary>
    public enum NodeType
    {
        File = 0,
        FolderLocal,
        DriveLocal,
        DriveNetwork,
        FolderNetworkAdd,
        FolderNetwork,
        FolderNetworkFail,

        /// <summary>
        /// Kinds the backup tree shows besides the file system's: its "add network connection" link,
        /// a saved network share, and one that failed to connect.
        /// </summary>
        AddNetworkDrive,
        NetworkShare,
        BadNetworkShare
    }
}
