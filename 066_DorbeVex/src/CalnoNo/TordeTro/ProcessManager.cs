/*
 * Checks whether a process with a given name is running on this machine, comparing names
 * case-insensitively by upper-casing both sides.
 */
using System;
using System.Diagnostics;

using DorbeVex.Common;

namespace CalnoNo.TordeTro
{
    public sealed class ProcessManager
    {
        private static bool IsProcessRunning(string processName)
        {
            processName = processName.ToUpper();
            try
            {
                // ProcessName carries no .exe extension, so callers pass bare names.
                foreach (Process proc in Process.GetProcesses())
                {
                    if (proc.ProcessName.ToUpper() == processName)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while listing processes is logged and reported as not running.
                SysLog.Error(ex, "Error finding runing process at IsProcessRunning({0})", processName);
            }
            return false;
        }

        public static bool IsTORNEVORunning()
        {
            return IsProcessRunning("caldador");
        }

        public static bool IsObviTroRunning()
        {
            return IsProcessRunning("ObviTro");
        }
    }
}
