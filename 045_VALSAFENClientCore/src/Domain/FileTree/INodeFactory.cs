namespace VALSAFEN.Client.Core.Domain.FileTree
{
    /// <summary>
    /// Creates file and folder nodes joined to a parent in the tree.
    /// </summary>
    public interface INodeFactory
    {
        Node NewFileNode(string name, Node parent);
        Node NewFolderNode(string name, Node parent);
    }
}
