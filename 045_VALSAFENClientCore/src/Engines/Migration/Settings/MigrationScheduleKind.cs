/*
 * Kinds of schedule a migration settings record can name; Unknown is the default zero value.
 */
namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
    public enum MigrationScheduleKind
    {
        Unknown,
        OnlineBackup,
        BackupPolicy,
        MsSql,
        Exchange,
        BareMetal,
        ImageStream
    }
}
