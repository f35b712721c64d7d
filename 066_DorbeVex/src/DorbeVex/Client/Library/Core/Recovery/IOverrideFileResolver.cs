namespace DorbeVex.Client.Library.Core.Recovery {

    /// <summary>
    /// Interface to resolve when need to override exists file for restoring
    /// </summary>
    public interface IOverrideFileResolver {
        /// <summary>
        /// Return OverrideAction for specific fileName
        /// </summary>
        OverrideAction ResolveFileAction(string fileName);
    }
}
