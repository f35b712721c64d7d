/*
 * Deletes the protect-history entry for a path, but only when the given system name equals
 * CurrentSystemName. The path gets one leading slash first: two leading backslashes before Home
 * become /Home, and Home alone also becomes /Home.
 */
namespace VALSAFEN.Client.Core.Recovery.RecoveryTree {
    using VALSAFEN.Client.Core.DB;
    using VALSAFEN.Client.Core.DB.Protect;
    using System;

    public class MacProtectHistoryItemDeleter : IProtectHistoryItemDeleter {

        public MacProtectHistoryItemDeleter() {
        }

        public string CurrentSystemName { get; set; }

        public void DeleteProtectedHistoryItem(string sysname, string path) {
            string currSysname = this.CurrentSystemName;
            if (false == String.Equals(currSysname, sysname)) {
                return;
            }
            if (path.StartsWith(@"\\")) {
                path = String.Format("/{0}", path.Substring(2));
            }
            if (false == path.StartsWith(@"/") && false == String.IsNullOrEmpty(path)) {
                path = "/" + path;
            }
            IProtectHistory ph = new ProtectHistory(DB.Protect());
            ph.Delete(new string[] { path }, null, true);
        }

    }
}
