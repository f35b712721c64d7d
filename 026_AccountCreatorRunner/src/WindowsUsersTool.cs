/*
 * Lists the Windows users in active or connected terminal-services sessions on this machine, with
 * each user's SID and shell folder paths from the registry. GetActiveWindowsAccounts enumerates
 * sessions through WTSApi32, queries each session's user and domain names, resolves the SID
 * through NTAccount, and reads that user's Shell Folders key under HKEY_USERS. The private enums
 * and struct mirror native layouts, so their member and field order must not change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;

namespace AccountCreatorRunner
{
    public class WindowsUsersTool
    {
        /// <summary>
        /// Passed as the reserved argument of WTSEnumerateSessions, which must be 0. The server
        /// itself is given as IntPtr.Zero, the current server handle.
        /// </summary>
        private const int WtsCurrentServerHandle = 0;

        [DllImport("WTSApi32.dll", EntryPoint = "WTSEnumerateSessions", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool WTSEnumerateSessions(
            IntPtr hServer,
            int reserved,
            int version,
            out IntPtr ppSessionInfo,
            out int pCount);

        [DllImport("WTSApi32.dll", EntryPoint = "WTSFreeMemory", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern void WTSFreeMemory(IntPtr pMemory);

        [DllImport("WTSApi32.dll", EntryPoint = "WTSQuerySessionInformation", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool WTSQuerySessionInformation(
            IntPtr hServer,
            int sessionId,
            WtsInfoClass wtsInfoClass,
            out IntPtr ppBuffer,
            out uint bytesReturned);

        /// <summary>
        /// Returns an empty list when enumeration fails, and skips sessions without a user name.
        /// NTAccount.Translate throws when the name cannot be mapped to a SID, and that exception
        /// is not caught here.
        /// </summary>
        public static IReadOnlyCollection<WindowsAccount> GetActiveWindowsAccounts()
        {
            var windowsAccounts = new List<WindowsAccount>();

            // Version must be 1. The call allocates an array of pCount session structs, which
            // WTSFreeMemory releases below.
            bool result = WTSEnumerateSessions(
                IntPtr.Zero,
                WtsCurrentServerHandle,
                1,
                out IntPtr pSessionInfo,
                out int pCount);

            if (!result)
            {
                return windowsAccounts;
            }

            // The array is walked by moving the pointer forward one struct size per entry.
            int dataSize = Marshal.SizeOf(typeof(WtsSessionInfo));
            IntPtr sessionInfo = pSessionInfo;

            for (int i = 0; i < pCount; i++)
            {
                var wtsSessionInfo = (WtsSessionInfo)Marshal.PtrToStructure(sessionInfo, typeof(WtsSessionInfo));

                if (wtsSessionInfo.State == WtsConnectStateClass.WTSActive ||
                    wtsSessionInfo.State == WtsConnectStateClass.WTSConnected)
                {
                    string username = Query(wtsSessionInfo, WtsInfoClass.WTSUserName);
                    if (string.IsNullOrEmpty(username))
                    {
                        // The pointer must advance before continue as well, or the next iteration
                        // would read the same entry again.
                        sessionInfo += dataSize;
                        continue;
                    }

                    string domain = Query(wtsSessionInfo, WtsInfoClass.WTSDomainName);
                    var sid = (SecurityIdentifier)new NTAccount(domain + "\\" + username)
                        .Translate(typeof(SecurityIdentifier));
                    
                    windowsAccounts.Add(new WindowsAccount(
                        username,
                        domain,
                        sid.ToString(),
                        GetSpecialFolders(sid.ToString())
                            .ToArray()));
                }

                sessionInfo += dataSize;
            }

            WTSFreeMemory(pSessionInfo);

            return windowsAccounts;
        }

        /// <summary>
        /// Reads the requested session string as Unicode from the native buffer, and the call's
        /// return value is ignored. For a zero buffer pointer PtrToStringUni returns null, which
        /// the caller treats as no user.
        /// </summary>
        private static string Query(
            WtsSessionInfo sessionInfo,
            WtsInfoClass infoClass)
        {
            WTSQuerySessionInformation(
                IntPtr.Zero,
                sessionInfo.SessionId,
                infoClass,
                out IntPtr recordsPtr,
                out uint bytesReturned);

            return Marshal.PtrToStringUni(recordsPtr);
        }

        /// <summary>
        /// Reads six shell folder paths from HKEY_USERS\&lt;sid&gt;\...\Shell Folders. It returns
        /// an empty list when the key is absent, as when the user's hive is not loaded. Entries
        /// whose value is missing are null, so callers must filter them.
        /// </summary>
        public static IReadOnlyCollection<WindowsAccountFolderPath> GetSpecialFolders(string sid)
        {
            var specialFolders = new List<WindowsAccountFolderPath>();

            string folderKeyPath = sid + @"\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";
            using (RegistryKey key = Registry.Users.OpenSubKey(folderKeyPath))
            {
                if (key == null)
                {
                    return specialFolders;
                }

                specialFolders.Add(GetFolderPath(key, Environment.SpecialFolder.Desktop, "Desktop"));
                specialFolders.Add(GetFolderPath(key, Environment.SpecialFolder.Favorites, "Favorites"));
                specialFolders.Add(GetFolderPath(key, Environment.SpecialFolder.MyVideos, "My Video"));
                specialFolders.Add(GetFolderPath(key, Environment.SpecialFolder.Personal, "Personal"));
                specialFolders.Add(GetFolderPath(key, Environment.SpecialFolder.MyMusic, "My Music"));
                specialFolders.Add(GetFolderPath(key, Environment.SpecialFolder.MyPictures, "My Pictures"));

                return specialFolders;
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the named value is absent.
        /// </summary>
        private static WindowsAccountFolderPath GetFolderPath(RegistryKey key, Environment.SpecialFolder kind, string folderPathKeyName)
        {
            object folderPath = key.GetValue(folderPathKeyName);

            if (folderPath != null)
            {
                return new WindowsAccountFolderPath(kind, folderPath.ToString());
            }

            return null;
        }

        /// <summary>
        /// Values follow the native connect-state numbering from 0, so the marshalled State maps
        /// directly. Only the first two are checked.
        /// </summary>
        private enum WtsConnectStateClass
        {
            WTSActive,
            WTSConnected,
            WTSConnectQuery,
            WTSShadow,
            WTSDisconnected,
            WTSIdle,
            WTSListen,
            WTSReset,
            WTSDown,
            WTSInit
        }

        /// <summary>
        /// Position gives the native info-class value, so WTSUserName is 5 and WTSDomainName is 7.
        /// Inserting or reordering members changes which information is queried.
        /// </summary>
        private enum WtsInfoClass
        {
            WTSInitialProgram,
            WTSApplicationName,
            WTSWorkingDirectory,
            WTSOEMId,
            WTSSessionId,
            WTSUserName,
            WTSWinStationName,
            WTSDomainName,
            WTSConnectState,
            WTSClientBuildNumber,
            WTSClientName,
            WTSClientDirectory,
            WTSClientProductId,
            WTSClientHardwareId,
            WTSClientAddress,
            WTSClientDisplay,
            WTSClientProtocolType,
            WTSIdleTime,
            WTSLogonTime,
            WTSIncomingBytes,
            WTSOutgoingBytes,
            WTSIncomingFrames,
            WTSOutgoingFrames,
            WTSClientInfo,
            WTSSessionInfo,
            WTSSessionInfoEx,
            WTSConfigInfo,
            WTSValidationInfo,
            WTSSessionAddressV4,
            WTSIsRemoteSession
        }

        /// <summary>
        /// Sequential Unicode layout matching the native session info struct: the session id, a
        /// string pointer marshalled into WinStationName, and the connect state.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WtsSessionInfo
        {
            public int SessionId;

            public string WinStationName;

            public WtsConnectStateClass State;
        }
    }
}
