using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Identifies application backup plugins in JALDERIA agent configuration database.
    /// </summary>
    [Serializable]
    public enum JalderiaAgentApplicationType : uint
    {
        /// <summary>
        /// Volume Shadow Copy Service (VSS) capable applications.
        /// </summary>
        [ComputerRoleAttribue(JalderiaComputerRole.VimVolumeApp)]
        Volumes = 1,

        /// <summary>
        /// Microsoft Exchange backup plugin.
        /// </summary>
        [ComputerRoleAttribue(JalderiaComputerRole.Exchange2K10App |
                              JalderiaComputerRole.Exchange2K7App)]
        Exchange = 2,

        /// <summary>
        /// Microsoft SQL Server backup plugin.
        /// </summary>
        [ComputerRoleAttribue(JalderiaComputerRole.SqlServerApp)]
        SqlServer = 3,

        /// <summary>
        /// Microsoft SharePoint backup plugin.
        /// </summary>
        [ComputerRoleAttribue(JalderiaComputerRole.SharePointApp)]
        SharePoint = 4,

        /// <summary>
        /// No direct backup plugin for this application. However, all files are included.
        /// </summary>
        [Obsolete]
        Pat = 5,

        /// <summary>
        /// Microsoft HyperV.
        /// </summary>
        [ComputerRoleAttribue(JalderiaComputerRole.HyperVApp)]
        HyperV = 6,

        /// <summary>
        /// All files agent backup plugin.
        /// </summary>
        [ComputerRoleAttribue(JalderiaComputerRole.VimVolumeApp)]
        Files = 7,

        /// <summary>
        /// Physical drive (HDD, CD/RW, etc) backup plugin.
        /// </summary>
        [ComputerRoleAttribue(JalderiaComputerRole.VimVolumeApp)]
        Wipe = 8,

        /// <summary>
        /// Linux platfor support agent backup plugin.
        /// </summary>
        [ComputerRoleAttribue(JalderiaComputerRole.LinuxAgentApp)]
        Linux = 9,
        MsExchange = Exchange,
        MsHyperV = HyperV,
        MsSharePoint = SharePoint,
        MsSqlServer = SqlServer,
        Volume = Volumes,
    }
}
