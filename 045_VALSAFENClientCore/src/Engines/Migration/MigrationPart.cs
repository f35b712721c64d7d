/*
 * Names the two migration parts: Snapshot and Settings.
 */
namespace VALSAFEN.Client.Core.Engines.Migration
{
    public enum MigrationPart { Snapshot, Settings }
}
