/*
 * Deletes a directory only when it exists, and logs any failure of the delete as a warning so that
 * the exception never reaches the caller.
 */
using System;

namespace VALSAFEN.Client.Core.Engines.Backup.MSExchange
{
    public static class DirectorySafe
    {
        public static void Delete(string path, bool recursive = false)
        {
            if (!Alphaleonis.Win32.Filesystem.Directory.Exists(path))
            {
                return;
            }
            try
            {
                Alphaleonis.Win32.Filesystem.Directory.Delete(path, recursive);
            }
            catch (Exception ex) { SysLog.Warn(ex); }
        }
    }
}
