namespace DorbeVex.Client.Library.Core.FileTree {
    /// <summary>
    /// Formate for Node object
    /// </summary>
    public interface INodeFormater {

        /// <summary>
        /// Render Node to use in Node.RenderAs method.
        /// </summary>
        string Format ( Node node );
    }
}
