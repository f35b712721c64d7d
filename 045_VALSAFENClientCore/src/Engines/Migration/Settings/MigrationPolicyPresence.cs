/*
 * Policy presence states, with NotPolled and Unknown kept separate from None and Present.
 */
namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
    public enum MigrationPolicyPresence
    {
        NotPolled,
        None,
        Present,
        Unknown
    }
}
