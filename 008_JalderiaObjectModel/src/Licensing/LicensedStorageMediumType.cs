/*
 * Flags stored as a long; LocalOrNetworkDisk is 3, meaning both disk bits, and Esx is 4.
 */
using System;

namespace Jalderia.ObjectModel.Licensing
{
    [Flags]
    public enum LicensedStorageMediumType : long
    {
        LocalDisk = 1,
        NetworkDisk = 2,
        LocalOrNetworkDisk = LocalDisk | NetworkDisk,
        Esx = 4
    }
}
