namespace DorbeVex.Client.Library.Core.FileTree {
    /// <summary>
    /// Interface to visit Node objects
    /// </summary>
    public interface INodeVisitor {

        /// <summary>
        /// Called when visit Folder
        /// </summary>
        void OnFolder ( Node folder );

        /// <summary>
        /// Called when visit File
        /// </summary>
        void OnFile ( Node file );
    }
}
