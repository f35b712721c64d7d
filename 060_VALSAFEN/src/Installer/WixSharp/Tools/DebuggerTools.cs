/*
 * Calls compile only in DEBUG builds, and they prompt to attach a debugger unless one is already
 * attached.
 */
using System.Diagnostics;

namespace VALSAFEN.Installer.WixSharp.Tools
{
    public static class DebuggerTools
    {
        [Conditional("DEBUG")]
        public static void LaunchIfDebug()
        {
            if (!Debugger.IsAttached)
                Debugger.Launch();
        }
    }
}
