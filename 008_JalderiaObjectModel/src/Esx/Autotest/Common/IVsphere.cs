/*
 * Declares the server handle returned by IVmwareManager.InitializeServer. It looks up one machine
 * by name and lists machines, datacenters, resource pools and compute resources.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Jalderia.Base;
using Jalderia.Common;


using Jalderia.ObjectModel.Esx.Autotest.Managers;


namespace Jalderia.ObjectModel.Esx.Autotest.Common
{
    public interface IVsphere 
    {

        IMachine GetVirtualMachineByName(string machineName);

        List<IMachine> GetAllMachines();

        List<IDatacenter> GetAllDatacenters();

        List<IResourcePool> GetAllPools();

        List<IComputeResource> GetAllComputeResources();

    }
}
