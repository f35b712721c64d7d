/*
 * Serializable record tying a virtual machine's server, moref id and inventory path to its host id
 * and name and a VirtualMachineInfo.
 */
namespace Jalderia.ObjectModel.Esx
{
    using System;

    using Jalderia.Base.VMware;

    [Serializable]
    public class VirtualProxyInfo
    {
        public string vSphereServer;
        public string vmMorefId;
        public string inventoryPath;
        public string hostMorefId;
        public string hostName;
        public VirtualMachineInfo vmInfo;
    }
}
