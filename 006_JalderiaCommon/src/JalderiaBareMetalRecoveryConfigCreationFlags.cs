/*
 * Flags that control how a bare metal recovery configuration is created; values combine bitwise,
 * and None is 0.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    [Flags]
    public enum JalderiaBareMetalRecoveryConfigCreationFlags
    {
        None = 0,

        UseCurrentAdminServerSettings = (1 << 0),

        UseDefaultPort = (1 << 1),

        UseHelpDeskIdentifier = (1 << 2),

        /// <summary>
        /// Not supported
        /// </summary>
        [Obsolete("RecoveryLauncher utility has been removed from JALDERIA project, use RecoveryWizard instead")]
        CreateRecoveryLauncherConfig = (1 << 3),

        UseCurrentAdminPassword = (1 << 4),
        /// <summary>
        /// UseCurrentAdminServer and UseDefaultAdminServer are aliases for bits 0 and 1, not new
        /// bits. WithoutAdminServer is 0x20, the bit after UseCurrentAdminPassword at 1 &lt;&lt; 4
        /// = 0x10.
        /// </summary>
        UseCurrentAdminServer = UseCurrentAdminServerSettings,
        UseDefaultAdminServer = UseDefaultPort,
        WithoutAdminServer = 0x20,
    }
}
