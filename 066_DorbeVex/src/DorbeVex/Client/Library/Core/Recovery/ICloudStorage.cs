using System.Collections.Generic;
using DorbeVex.Library.Core;

namespace DorbeVex.Client.Library.Core.Recovery
{
    /// <summary>
    /// Represents a cloud storage that allows read data for the View.
    /// </summary>
    public interface ICloudStorage
    {
        /// <summary>
        /// Gets the nodes that is located in the root storage.
        /// </summary>
        /// <returns>Root storage nodes.</returns>
        List<Node> GetRootNodes();

        /// <summary>
        /// Gets container nodes for the node.
        /// </summary>
        /// <param name="node">The node to find container nodes.</param>
        /// <returns>List of container nodes.</returns>
        List<Node> GetContainerNodesFor(Node node);

        /// <summary>
        /// Gets terminal nodes for the node.
        /// </summary>
        /// <param name="node">The node to find terminal nodes.</param>
        /// <returns>List of terminal nodes.</returns>
        List<Node> GetTerminalNodesFor(Node node);

        /// <summary>
        /// Gets subitems for the node. By default this equal to GetTerminalNode().
        /// </summary>
        /// <param name="node">The node to find subitems.</param>
        /// <returns>List of subitems.</returns>
        ListViewItemData GetSubItemsFor(Node node);

        /// <summary>
        /// Gets names of columns.
        /// </summary>
        /// <returns>Lists of names of columns.</returns>
        string[] GetColumnNames();

        /// <summary>
        /// Gets width of the column.
        /// </summary>
        /// <param name="columnName">The column name without changes. For sample COL_SMALLNAME</param>
        /// <returns>Width of the column.</returns>
        int GetColumnWidth(string columnName);

        /// <summary>
        /// Determine that node has container nodes.
        /// </summary>
        /// <param name="node">The node to determine.</param>
        /// <returns><value>true</value> if node has container nodes else <value>false</value>.</returns>
        bool HasContainerNodesFor(Node node);

        /// <summary>
        /// Gets files that marked as checked.
        /// </summary>
        /// <returns></returns>
        List<Node> GetCheckedFiles();
    }

}
