using System.Collections;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Tools;

namespace DorbeVex.Client.Library.Core
{
    /// <summary>
    /// Data source for the file browser; tags and path strings identify nodes.
    /// </summary>
    public interface ITreeDataProvider
    {
        List<string> GetSpecialNodes();
        List<string> GetRootNodes();
        List<NetworkConnection> GetNetworkLocations(string username);
        List<string> GetContainerNodesFor(object tag);
        /// <summary>
        /// Unlike container nodes, terminal nodes come back untyped.
        /// </summary>
        ArrayList GetTerminalNodesFor(object tag);
        ListViewItemData GetSubItemsForItem(object item);
        List<string> GetColumnNames();
        int GetColumnWidth(string columnName);
        NodeType GetNodeType(string path);
        bool HasContainerNodesFor(string path);
        bool IsValid(string path, out string message);
    }
}
