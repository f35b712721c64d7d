/*
 * Picks the action to take for a path whose original location is undefined.
 */
using VALSAFEN.Client.Core.Engines.Recovery.UndefinedOriginalPathRecords;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public interface IUndefinedOriginalPathResolver
    {
        UndefinedOriginalPathActionBase ResolveFileAction(string path);
    }
}
