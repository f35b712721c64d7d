using System;

namespace VALSAFEN.Client.Core.Logging.CrashReport
{
    interface ICrashContext
    {
        /// <summary>
        /// version + revision
        /// 8.3.0.142
        /// </summary>
        /// <returns></returns>
        string AppVersion();

        /// <summary>
        /// Mandatory info; user info
        /// Brand Online Backup; Username
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        string AppInfo(string username);

        /// <summary>
        /// OS Version, Available RAM, CPU
        /// </summary>
        /// <returns></returns>
        string MachineInfo();
    }
}
