/*
 * Bit flags for installation requests, each action on its own bit from 0x01 to 0x400 so they
 * combine; for example, Install | NoReboot is 0x09. InstallRoles aliases Install.
 */
using System;

namespace Jalderia.Base
{
  [Serializable]
  [Flags]
  public enum InstallationActions
  {
    Nothing                 = 0x00,
    Install                 = 0x01,
    Update                  = 0x02,
    Remove                  = 0x04,
    NoReboot                = 0x08,
    Connectivity            = 0x10,
    Upgrade                 = 0x20,
    Shutdown                = 0x40,
    Downgrade               = 0x80,
    External                = 0x100,
    ClearRolePendingOnRestart = 0x200,
    ForceMaintenanceMode    = 0x400,
    InstallRoles = Install,
  }
}
