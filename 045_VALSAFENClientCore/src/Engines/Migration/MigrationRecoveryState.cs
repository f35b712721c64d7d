/*
 * Four states of migration recovery data, from AlreadyFresh to TooOld.
 */
namespace VALSAFEN.Client.Core.Engines.Migration
{
    public enum MigrationRecoveryState { AlreadyFresh, Busy, NeverRefreshed, TooOld }
}
