/*
 * Shortcut that builds FileArgs for a failed data unit, passing the optional error text to
 * FileArgs.FromUnit.
 */
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.FileFolder;

namespace VALSAFEN.Client.Core.Events
{
    public static class Args
    {
        public static FileArgs FileFailed(DataUnit file, string error = null)
        {
            return FileArgs.FromUnit(file, error);
        }
    }
}
