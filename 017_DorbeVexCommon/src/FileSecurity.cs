/*
 * Ensures the built-in Users group has an explicit Full Control allow rule on a given file, adding
 * one only when no such rule exists. An empty path throws, but any other failure is logged with
 * the path and not passed on.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using DorbeVex.Common.Logging;
using Operations.Logger;

namespace DorbeVex.Common
{
    public static class FileSecurity
    {
        private static ILog log;

        private static ILog GetLog()
        {
            // The logger is created on first use and cached in the static field. It writes to the
            // temp directory at Warn level.
            return FileSecurity.log ?? (FileSecurity.log = new FileLogger(Path.GetTempPath(), AdvString.bk(-995982188), LogLevel.Warn));
        }

        public static void AddSecurityRightsToFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(AdvString.bk(-995981444));
            }
            try
            {
                System.Security.AccessControl.FileSecurity accessControl = File.GetAccessControl(filePath);
                SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                // Only explicit rules are read, so a Full Control grant inherited from a parent
                // folder does not count, and a rule is still added.
                AuthorizationRuleCollection accessRules = accessControl.GetAccessRules(true, false, typeof(SecurityIdentifier));
                bool flag = false;
                foreach (AuthorizationRule accessRule in accessRules)
                {
                    FileSystemAccessRule fileSystemAccessRule = accessRule as FileSystemAccessRule;
                    if (fileSystemAccessRule != null)
                    {
                        // Only an exact Full Control value matches. For example, a Users rule
                        // granting only Modify leaves flag false.
                        flag = ((accessRule.IdentityReference == sid) && (fileSystemAccessRule.FileSystemRights == FileSystemRights.FullControl));
                    }
                    if (flag)
                    {
                        break;
                    }
                }
                if (!flag)
                {
                    FileSystemAccessRule rule = new FileSystemAccessRule(sid, FileSystemRights.FullControl, AccessControlType.Allow);
                    accessControl.AddAccessRule(rule);
                    File.SetAccessControl(filePath, accessControl);
                }
            }
            catch (Exception exception)
            {
                // Errors such as a missing file or lacking rights end here, so the caller cannot
                // tell whether the rule was applied.
                GetLog().Error(exception, AdvString.bk(-995982171), new object[] { filePath });
            }
        }
    }
}
