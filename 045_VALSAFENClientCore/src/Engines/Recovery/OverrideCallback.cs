/*
 * Delegate that asks for an OverrideAction for a given file name.
 */
namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public delegate OverrideAction OverrideCallback(string fileName);
}
