/*
 * Argument of IAgent.ProcessHasWritePermission: the process id and the directory to check write
 * access for.
 */
using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    [DataContract]
    public class ProcessHasWritePermissionRequest
    {
        [DataMember]
        public int ProcessId { get; set; }

        [DataMember]
        public string DirectoryPath { get; set; }
    }
}
