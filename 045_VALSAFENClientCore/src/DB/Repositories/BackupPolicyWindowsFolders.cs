/*
 * Folder selections for a policy that can be combined as [Flags]. For example, AllDocuments |
 * AllImages yields 6, and None is 0.
 */
using System;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    [Flags]
    public enum BackupPolicyWindowsFolders
    {
        None = 0,
        AllFixedDrives = 1,
        AllDocuments = 2,
        AllImages = 4,
        Custom = 8
    }
}
