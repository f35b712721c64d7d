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
        FolderNetworkFail
    }
}
