/*
 * A settable holder for the ESX restore location. The internal constructor copies each field from
 * the raw JalderiaEsxVmLocation, and EsxRecoveryPolicy copies the same six fields back when it
 * writes the rule.
 */
using System.Collections.Generic;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Where on an ESX host a virtual machine is restored; mirrors the fields of
    /// JalderiaEsxVmLocation.
    /// </summary>
    public sealed class EsxVmLocation
    {
        public EsxVmLocation()
        {
        }

        internal EsxVmLocation(JalderiaEsxVmLocation jalderiaLocation)
        {
            ConfigPath = jalderiaLocation.vmConfigFilesDatastorePath;
            DiskPaths = jalderiaLocation.diskDatastorePaths;
            HostPath = jalderiaLocation.hostPath;
            ResourcePoolPath = jalderiaLocation.resourcePoolPath;
            TargetServer = jalderiaLocation.targetServer;
            VmFolderPath = jalderiaLocation.vmFolderPath;
        }

        public string ConfigPath { get; set; }

        public IDictionary<string, string> DiskPaths { get; set; }

        public string HostPath { get; set; }

        public string ResourcePoolPath { get; set; }

        public string TargetServer { get; set; }

        public string VmFolderPath { get; set; }
    }
}
