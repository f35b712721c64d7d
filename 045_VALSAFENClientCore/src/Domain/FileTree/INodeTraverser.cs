namespace VALSAFEN.Client.Core.Domain.FileTree
{
    /// <summary>
    /// Visitor called for every folder and file node in a tree.
    /// </summary>
    public interface INodeTraverser
    {
        void OnFolder(Node folder);
        void OnFile(Node file);
    }
}
