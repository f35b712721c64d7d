/*
 * Reports whether any running process's uppercased name equals SOSUPLOADAGENT. An exception while
 * enumerating processes is logged, and false is returned.
 */
using System;
using System.Diagnostics;
using VALSAFENTools;

namespace CalnoNo.TordeTro
{
    public sealed class TorneVoManager
    {
        public static bool IsTORNEVORunning()
        {
            try
            {
                foreach (Process p in Process.GetProcesses())
                {
                    if (p.ProcessName.ToUpper() == "SOSUPLOADAGENT")
                        return true;
                }
            }
            catch (Exception eX)
            {
                SysLog.LogError(eX, "Error finding runing process at StartTORNEVO()");
            }
            return false;
        }
    }
}
