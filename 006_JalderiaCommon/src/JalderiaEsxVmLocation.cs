/*
 * Holds where an ESX virtual machine is placed: server, host, resource pool, vApp, folder and
 * datastore paths, with one datastore path per disk.
 */
using System.Collections.Generic;

namespace Jalderia.Common
{
    [System.Serializable]
    public struct JalderiaEsxVmLocation
    {
        public string targetServer;
        public string hostPath;
        public string resourcePoolPath;
        public string vAppPath;
        public string vmFolderPath;
        public string vmConfigFilesDatastorePath;
        public IDictionary<string, string> diskDatastorePaths;

        public override string ToString()
        {
            // The quoted values are written in the order targetServer, vmFolderPath,
            // resourcePoolPath, hostPath, vmConfigFilesDatastorePath. Each disk entry follows as
            // "key" = "value". The text always ends with ", ".
            var str = new System.Text.StringBuilder(string.Format("\"{0}\", \"{1}\", \"{2}\", \"{3}\", \"{4}\", ", targetServer, vmFolderPath, resourcePoolPath, hostPath, vmConfigFilesDatastorePath));
            if (diskDatastorePaths != null)
            {
                foreach (var property in diskDatastorePaths)
                {
                    str.AppendFormat("\"{0}\" = \"{1}\", ", property.Key, property.Value);
                }
            }
            return str.ToString();
        }
    }
}
