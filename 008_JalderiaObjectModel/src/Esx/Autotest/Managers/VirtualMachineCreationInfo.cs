using System;

namespace Jalderia.ObjectModel.Esx.Autotest.Managers
{
    /// <summary>
    /// Parameters of a virtual machine to create or clone; the manager fills in what it chose.
    /// </summary>
    [Serializable]
    public class VirtualMachineCreationInfo
    {
    }
}
