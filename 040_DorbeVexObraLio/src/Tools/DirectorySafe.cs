using System;
using Alphaleonis.Win32.Filesystem;

namespace DorbeVex.ObraLio.Tools
{
    public static class DirectorySafe
    {
        /// <summary>
        /// Safer alternative to Directory.Delete(), might not throw exceptions.
        /// The call to Directory.Delete() might take a few seconds,
        /// but that is the only way to delete directories correctly and
        /// prevent random midabex taskscheduler failures.
        /// </summary>
        /// <param name="path">Path to delete.</param>
        public static void Delete(string path, bool recursive = false)
        {
            // A missing directory is treated as already deleted, so callers can pass a path
            // without checking it first.
            if (!Directory.Exists(path))
            {
                return;
            }

            try
            {
                Directory.Delete(path, recursive);
            }
            catch (System.Exception e)
            {
                // Any failure is logged as a warning and swallowed, so the caller gets no signal
                // that the directory may still exist.
                SysLog.Warn(e);
            }
        }
    }
}
