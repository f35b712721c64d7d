/*
 * Supplies the data a browse tree and list view need: special and root nodes, network locations
 * per user, child containers and terminal items for a node tag, column names and widths, node
 * types, and path validation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Tools;
using NetworkConnection = VALSAFEN.Client.Core.Engines.Backup.NetworkConnection;

namespace DorbeVex.Client.Library.Core
{
    public interface ITreeDataProvider
    {
        StringCollection GetSpecialNodes();
        string GetSpecialRootNodeName();
        StringCollection GetRootNodes();
        List<NetworkConnection> GetNetworkLocations(string username);
        StringCollection GetContainerNodesFor(object tag);
        ArrayList GetTerminalNodesFor(object tag);
        ListViewItemData GetSubItemsForItem(object item);
        StringCollection GetColumnNames();
        int GetColumnWidth(string columnName);
        NodeType GetNodeType(string path);
        bool HasContainerNodesFor(string path);
        /// <summary>
        /// Returns the verdict and passes the explanation back through the out message.
        /// </summary>
        bool IsValid(string path, out string message);
    }
}
