using System;

namespace Jalderia.Sdk.Directory
{
    /// <summary>
    /// A virtual hard disk of a Hyper-V machine, as the machine's meta item lists it.
    /// </summary>
    [Serializable]
    public class VirtualHardDiskInfo
    {
    }
}
