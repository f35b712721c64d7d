/*
 * Values that IOverrideFileResolver.ResolveFileAction returns for a file being restored.
 */
namespace DorbeVex.Client.Library.Core.Recovery {

    /// <summary>
    /// Action
    /// </summary>
    public enum OverrideAction {
        Override,
        Skip,
        Cancel
    }
}
