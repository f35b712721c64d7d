/*
 * Choices for how recovery handles a file; Override is zero and is therefore the default value.
 */
namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public enum OverrideAction
    {
        Override,
        Skip,
        KeepBoth,
        Cancel
    }
}
