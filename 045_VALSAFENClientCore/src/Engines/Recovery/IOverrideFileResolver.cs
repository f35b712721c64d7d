/*
 * Chooses an OverrideAction for a file name: override, skip, keep both or cancel.
 */
namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public interface IOverrideFileResolver
    {
        OverrideAction ResolveFileAction(string fileName);
    }
}
