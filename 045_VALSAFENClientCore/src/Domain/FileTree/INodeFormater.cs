namespace VALSAFEN.Client.Core.Domain.FileTree
{
    /// <summary>
    /// Turns a tree node into its display text.
    /// </summary>
    public interface INodeFormater
    {
        string Format(Node node);
    }
}
