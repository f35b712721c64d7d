/*
 * Bit flags for the roles a computer can hold, stored as a 64-bit value so one computer can
 * combine several roles and bits above 31 fit. Some roles carry the ComputerRoleNeverSleep
 * attribute. The later members either repeat earlier bits under other names or take bits left
 * open.
 */
using System;

namespace Jalderia.Base
{
  [Serializable]
  [Flags]
  public enum ComputerRoleId : long
  {
    Nothing                 = 0L,
    [ComputerRoleNeverSleep]
    AdminServer             = 0x1L,
    Agent                   = 0x2L,
    [ComputerRoleNeverSleep]
    BackupServer            = 0x4L,
    InstallationServer      = 0x8L,
    EsxAgent                = 0x10L,

    PatApp                  = 0x20L,

    HdmVolumeApp            = 0x40L,
    EsxStorageMedium        = 0x80L,
    VimVolumeApp            = 0x100L,
    EsxBridge               = 0x200L,
    RemoteStorageMedium     = 0x400L,
    Exchange2K10App         = 0x800L,
    Exchange2K7App          = 0x1000L,
    RecoveryEnvironment     = 0x2000L,
    BootMediaBuilder        = 0x4000L,
    RecoverySuit            = 0x8000L,
    HyperVApp               = 0x10000L,
    [ComputerRoleNeverSleep]
    WakeOnLanAssistant      = 0x20000L,

    // 0x40000L reserved
    SibStorage              = 0x80000L,
    RemovableStorageMedium  = 0x100000L,
    [ComputerRoleNeverSleep]
    NfsServer               = 0x200000L,

    // 0x400000L reserved
    GdiStorageMedium        = 0x1000000L,

    AuthorityServer         = 0x2000000L,

    LinuxAgentApp           = 0x8000000L,
    PhysicalAgent           = 0x10000000L,
    WebService              = 0x20000000L,
    GranularRecovery        = 0x40000000L,
    Appliance               = 0x80000000L,
    /// <summary>
    /// Bit 32, 0x100000000, which needs the long base type.
    /// </summary>
    ChangedFilesTracking    = 0x100000000L,
    /// <summary>
    /// From here to AuthorityService, each name repeats an existing value and adds no role; for
    /// example, Nfs equals NfsServer, 0x200000.
    /// </summary>
    None = Nothing,
    CL_Cr_SibStorage = SibStorage,
    CL_Cr_WebService = WebService,
    CL_Cr_AIR560_Appliance = Appliance,
    Removable = RemovableStorageMedium,
    Remote = RemoteStorageMedium,
    Gdi = GdiStorageMedium,
    Nfs = NfsServer,
    AuthorityService = AuthorityServer,
        /// <summary>
        /// BackupAgent and JalderiaServer take the two bits marked reserved above, 0x40000 and
        /// 0x400000. Esx and Virtualization fill the gaps at 0x800000 and 0x4000000.
        /// </summary>
        BackupAgent = 0x40000,
        JalderiaServer = 0x400000,
        Esx = 0x800000,
        Virtualization = 0x4000000,
    }
}
