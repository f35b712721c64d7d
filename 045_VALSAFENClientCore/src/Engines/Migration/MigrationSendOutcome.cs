/*
 * The nine outcomes a migration send attempt can report, from NothingToSend to Unconfirmed.
 */
namespace VALSAFEN.Client.Core.Engines.Migration
{
    public enum MigrationSendOutcome
    {
        NothingToSend,
        AlreadySettled,
        NoKey,
        Sent,
        TooLarge,
        Refused,
        Failed,
        GaveWay,
        Unconfirmed
    }
}
