/*
 * Reports whether a Windows service, such as the one named by ObralioServiceName, is marked for
 * deletion, by reading the DeleteFlag value under its key in the HKLM Services tree.
 */
using Microsoft.Win32;

namespace Uninstaller
{
    public class ServiceUninstall
    {
        public const string ObralioServiceName = "sagentservice";

        public static bool IsServiceMarkedForDeletion(string serviceName)
        {
            var rawKey = $@"System\CurrentControlSet\Services\{serviceName}";
            using (var regKey = Registry.LocalMachine.OpenSubKey(rawKey))
            {
                if (regKey == null)
                    return false;  // Service does not exist at all

                var deleteFlag = regKey.GetValue("DeleteFlag");
                if (deleteFlag == null)
                    return false;

                // Only a DWORD of 1 means marked; any other number falls through to false.
                if ((int)deleteFlag == 1)
                    return true;   // Service is marked for deletion
            }
            return false;
        }
    }
}
