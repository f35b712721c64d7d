/*
 * Static helpers for a Windows Forms client. They cover recursive button styling, a per-login
 * thread count kept in the registry, appending to arrays, byte and bool conversion, doubling
 * single quotes in strings, and password encryption switched on by an app setting. The three
 * registry methods share the key path HKEY_LOCAL_MACHINE\Software\VALSAFEN\<login> and the value
 * name numberOfAsyncThreads. ReadNumberOfAsyncThreads creates that key with the value 7 if it is
 * absent. The obsolete Start methods only forward to TaskService.StartTORNEVO with a run mode and
 * a null event handler.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;

using Microsoft.Win32;

namespace CalnoNo
{
	/// <summary>
	/// Summary description for GlobalVariables.
	/// </summary>
	public sealed class Global
	{
        public static System.Globalization.NumberFormatInfo nfi;
        #region Constructor
        
		//Construktor
		private Global()
		{
		}
		#endregion

        #region Methods

        /// <summary>
        /// Gives every Button the system flat style. Buttons inside Panel, TabPage, GroupBox or
        /// TabControl are reached by recursion, but buttons in any other kind of container are left
        /// alone.
        /// </summary>
        public static void SetButtonStyle(Control container)
        {
            foreach(Control C in container.Controls)
            {
                if(C is Button)
                { 
                    ((Button)C).FlatStyle = FlatStyle.System;
                }
                else if(C is Panel || C is TabPage || C is GroupBox || C is TabControl)
                {
                    // contained controls aus dem Panel rekursiv weiter bearbeiten
                    Global.SetButtonStyle(C);
                }
            }
        }

        /// <summary>
        /// Creates the key if it does not exist, then overwrites the stored count for this login.
        /// </summary>
        public static void WriteNumberOfAsyncThreads(string Login, int NumberOfAsyncThreads)
        {
            string regKey = string.Format("Software\\VALSAFEN\\{0}", Login);

            RegistryKey currentUserKey;
            currentUserKey = Registry.LocalMachine.CreateSubKey(regKey);
            currentUserKey.SetValue("numberOfAsyncThreads", NumberOfAsyncThreads);
        }

        public static void DeleteAsyncThreadsFromRegistry(string Login)
        {
            string regKey = string.Format("Software\\VALSAFEN\\{0}", Login);
            // The whole key for the login is removed, subkeys included. The .NET method throws if
            // the key does not exist.
            Registry.LocalMachine.DeleteSubKeyTree(regKey);
        }

        public static int ReadNumberOfAsyncThreads(string Login)
        {

            // A null login skips the registry entirely and returns the default of 7.
            if(Login == null)
                return 7;

            // Anzahl der anzulegenden Jobthreads 
            string regKey = string.Format("Software\\VALSAFEN\\{0}", Login);

            RegistryKey currentUserKey = Registry.LocalMachine.OpenSubKey(regKey);
            if (currentUserKey == null)
            {
                // When the key is missing, it is created and seeded with 7, so the read below
                // returns 7.
                currentUserKey = Registry.LocalMachine.CreateSubKey(regKey);
                currentUserKey.SetValue("numberOfAsyncThreads", 7);
            }
            // The stored object is converted to a 16-bit value. If the value is absent under an
            // existing key, GetValue yields null and Convert gives 0.
            return Convert.ToInt16(currentUserKey.GetValue("numberOfAsyncThreads"));
        }

        /// <summary>
        /// Returns a new array one longer than src with item at the end. For example, src of length
        /// 2 gives length 3 with item at index 2. A null src gives a one-element array, and src
        /// itself is never changed.
        /// </summary>
        public static Array Attach(Array src, object item, Type typeOfItems)
        {
            Array target;
            if (src == null) {
                target = Array.CreateInstance(typeOfItems, 1);
                target.SetValue(item, 0);
            } else {
                target = Array.CreateInstance(typeOfItems, src.Length + 1);
                src.CopyTo(target, 0);
                target.SetValue(item, src.Length);
            }
            return target;
        }

        public static byte BoolToInt(bool value) {
            return value?(byte)1:(byte)0;
        }

        public static bool IntToBool(int value) {
            // Only exactly 1 maps to true, so 2 or -1 give false.
            return (value == 1);
        }

        /// <summary>
        /// Doubles each single quote, so "O'Brien" becomes "O''Brien". A null input throws when the
        /// loop starts.
        /// </summary>
        public static string QuotedString(string InitialString) {
            string strResult = string.Empty;
            foreach (char s in InitialString) {   
                strResult += s.ToString();
                if (s.ToString() == "'") {
                    strResult += "'";
                }
            }
            return strResult;
        }

        [Obsolete("Using TaskService.StartTORNEVO(callerForm, login, TaskService.TORNEVORunMode.backupnow)")]
        public static void StartFullBackup(System.Windows.Forms.Form callerForm, string login) {
            CalnoNo.TaskSheduler.TaskService.StartTORNEVO(callerForm, login, CalnoNo.TaskSheduler.TaskService.TORNEVORunMode.backupnow, (EventHandler)null);
        }

        [Obsolete("Using TaskService.StartTORNEVO(callerForm, account.Login, TaskService.TORNEVORunMode.scheduledbackup)")]
        public static void StartScheduledBackup(System.Windows.Forms.Form callerForm, Account account) {
            CalnoNo.TaskSheduler.TaskService.StartTORNEVO(callerForm, account.Login, CalnoNo.TaskSheduler.TaskService.TORNEVORunMode.scheduledbackup, (EventHandler)null);
        }

        [Obsolete("Using TaskService.StartTORNEVO(callerForm, login, TaskService.TORNEVORunMode.pmustart)")]
        public static void StartPMUBackup(System.Windows.Forms.Form callerForm, string login) {
            CalnoNo.TaskSheduler.TaskService.StartTORNEVO(callerForm, login, CalnoNo.TaskSheduler.TaskService.TORNEVORunMode.pmustart, (EventHandler)null);
        }

        public static string EncryptPassword(string Password) {
            string encryptedPW = Password;
            // When the setting is off, the password is returned unchanged. Otherwise the COM
            // helper encrypts it with a null second argument.
            if (VALSAFENTools.AppSettings.EncryptPassword) {
                AXUTILITIESLib.VALSAFENToolsClass valsafenToolsClass = new AXUTILITIESLib.VALSAFENToolsClass();
                encryptedPW = valsafenToolsClass.EncryptString(Password, null);
            }
            return encryptedPW;
        }

        public static string DecryptPassword(string Password) {
            string decryptedPW = Password;
            // Mirrors EncryptPassword and uses the same setting, so both must see the same value
            // for a round trip to work.
            if (VALSAFENTools.AppSettings.EncryptPassword) {
                AXUTILITIESLib.VALSAFENToolsClass valsafenToolsClass = new AXUTILITIESLib.VALSAFENToolsClass();
                decryptedPW = valsafenToolsClass.DecryptString(Password, null);
            }
            return decryptedPW;
        }
        #endregion
	}
}
