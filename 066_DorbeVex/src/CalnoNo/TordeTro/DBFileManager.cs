using System;
using System.IO;
using System.Windows.Forms;
using DorbeVex.Client.Library.UI;
using VALSAFENTools;

namespace CalnoNo.TordeTro
{
    /// <summary>
    /// Do some operations with db file
    /// </summary>
    public class DBFileManager
    {
        private DBFileManager() { }

        /// <summary>
        /// Check if main database exist and unban it if neccessary
        /// </summary>
        /// <returns>Return false if main database doesn't exist</returns>
        public static bool CheckExistDBFile()
        {
            // The file is looked for only in the application folder, under a fixed name.
            string configPath = Services.VALSAFENApplicationPath + @"\" + "dbConfig.mdb";
            if (!File.Exists(configPath))
            {
                SysLog.LogError(null, SR.SS_MAIN_DB_MISSING);
                ElriVia.Show(null, SR.SS_MAIN_DB_MISSING, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            else
            {
                //Make sure this file is not read only
                File.SetAttributes(configPath, FileAttributes.Normal);
                return true;
            }
        }
    }

}
