/*
 * Declares enumeration of machines, inventory children and networks into lists of backup item info
 * and network info. The caller passes a MakeSpecificVmName delegate, which builds a name from a VM
 * uuid and a VM name, so the caller controls the names given to the items.
 */
using System.Xml.Serialization;


using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;
using Jalderia.Common;
using Jalderia.Base;

using Jalderia.ObjectModel.Esx.Autotest.Common;



namespace Jalderia.ObjectModel.Esx.Autotest.Managers
{
    /// <summary>
    /// Represents the enummerator.
    /// </summary>

    public delegate string MakeSpecificVmName(string vmUuid, string vmName);


    public interface IEnumerator
    {

       List<JalderiaBackupItemInfo> EnumVmBackupItemInfo(IEnumerable<IMachine> virtualMachines, MakeSpecificVmName makeSpecificVmName);

       List<JalderiaBackupItemInfo> EnumChildObjects(string inventoryPath, MakeSpecificVmName makeSpecificVmName);

       List<JalderiaEsxNetwork> EnumNetworks(string datacenterPath);


    }
}
