using System;
using System.Collections.Generic;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Directory
{
    /// <summary>
    /// A computer of the directory, converted from JalderiaComputerInfo.
    /// </summary>
    [Serializable]
    public class Computer
    {
        public Computer()
        {
            Properties = new Dictionary<JalderiaComputerProperty, object>();
        }

        public Guid Id { get; set; }
        public string Address { get; set; }
        public string MachineName { get; set; }
        public int Port { get; set; }
        public int PortTr { get; set; }
        public JalderiaComputerRole Role { get; set; }
        public JalderiaComputerState State { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime ModificationTime { get; set; }
        public DateTime? ReplicaTime { get; set; }
        public JalderiaComponentFlag FinalReplicaStatus { get; set; }
        public DateTime? FinalReplicaTime { get; set; }
        public string CertificateId { get; set; }
        public IDictionary<JalderiaComputerProperty, object> Properties { get; private set; }
    }
}
