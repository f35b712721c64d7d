/*
 * Launches AutoUpdater.exe from the application folder when settings enable auto update, logging
 * any start failure instead of throwing it.
 */
using System;
using System.Diagnostics;

namespace CalnoNo
{
    /// <summary>
    /// Starts the external auto updater when auto update is enabled.
    /// </summary>
    public class AutoUpdateManager
    {
        public static void RunAutoUpdater()
        {
            if(VALSAFENTools.AppSettings.EnableAutoUpdate)
            {
                try
                {
                    Process autoupdater = new Process();
                    autoupdater.StartInfo.FileName = VALSAFENTools.Services.VALSAFENApplicationPath + @"\AutoUpdater.exe";
                    // The updater runs with the application folder as its current directory.
                    autoupdater.StartInfo.WorkingDirectory = VALSAFENTools.Services.VALSAFENApplicationPath;
                    // Returns without waiting for the updater to exit.
                    autoupdater.Start();
                }
                catch(Exception e)
                {
                    System.SysLog.LogError(e, "Can't start AutoUpdaer");
                }
            }
        }              
    }
}
