using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Domain.FileTree;

namespace VALSAFEN.Client.Core.Recovery.Tree
{
    /// <summary>
    /// A node in the recovery tree.
    /// </summary>
    public interface IRecoveryNode
    {
        /// <summary>
        /// Shows whether the node details have been loaded yet.
        /// </summary>
        bool InfoLoaded { get; set; }
        string Name { get; }
        string FullPath { get; }
        string RecoveryName { get; }
        bool IsContainer { get; }
        int NodesCount { get; }
        bool IsSystem { get; set; }

        IRecoveryNode RecoveryNodeParent { get; }

        /// <summary>
        /// idx runs from 0 to NodesCount - 1.
        /// </summary>
        IRecoveryNode GetRecoveryNodeChild(int idx);

        void Delete();
    }
    /// <summary>
    /// Creates typed recovery file and folder nodes under a parent.
    /// </summary>
    public interface IRecoveryNodeFactory
    {
        RecoveryFileNode NewFileNode(string name, Node parent);
        RecoveryFolderNode NewFolderNode(string name, Node parent);
    }
}
