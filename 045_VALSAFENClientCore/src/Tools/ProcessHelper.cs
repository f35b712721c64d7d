/*
 * Looks up running processes by name and launches programs without blocking the caller.
 * IsProcessRunning scans a snapshot of all processes and returns false when the scan fails, so the
 * two wrappers built on it treat a failure as not running. RunProcess hands the start to a new
 * thread whose errors reach only the log.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace VALSAFEN.Client.Core.Tools
{
    public static class ProcessHelper
    {
        public static bool IsUploadAgentRunning()
        {
            return IsProcessRunning("sosuploadagent");
        }

        public static bool IsLocalBackupRunning()
        {
            return IsProcessRunning("ValsafenLocalBackup");
        }

        public static void RunProcess(string processName, string processArgs = null)
        {
            if (string.IsNullOrEmpty(processName))
            {
                throw new ArgumentNullException("processName");
            }

            // The name and arguments are captured per call and passed to the new thread.
            // Process.Start runs on a separate thread, so the caller never blocks, and a failure
            // to start is logged, not reported to the caller.
            new Thread(() => StartProcessImp(processName, processArgs)).Start();
        }


        /// <summary>
        /// Matches Process.ProcessName case-insensitively, and that name is the executable name
        /// without its extension, so callers pass "sosuploadagent" rather than
        /// "sosuploadagent.exe".
        /// </summary>
        public static bool IsProcessRunning(string processName)
        {
            Process[] processlist = null;
            bool found = false;
            try
            {
                processlist = Process.GetProcesses();
                found = processlist.Any(p => p.ProcessName.Equals(processName, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception e)
            {
                SysLog.Error(e, "Error finding running process at IsProcessRunning([{0}])", processName);
            }
            finally
            {
                // Every Process object in the snapshot holds a handle, so all of them are disposed
                // even when the lookup threw partway through.
                if (processlist != null)
                {
                    foreach (var process in processlist)
                    {
                        process.Dispose();
                    }
                }
            }

            return found;
        }

        private static void StartProcessImp(string processName, string processArgs)
        {
            try
            {
                // The Process returned by Start is disposed at once, while the launched program
                // keeps running and is not waited on.
                using (Process.Start(processName, processArgs))
                {
                }
            }
            catch (Exception e)
            {
                SysLog.Error(e, "Error starting process at StartProcessImp([{0}])", processName);
            }
        }
    }
}
