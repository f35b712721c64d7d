/*
 * Serializable sealed record describing a directory endpoint: id, name, type, creation and
 * modification times, host with two ports, a Hashtable of extra properties and a certificate id.
 */
using System;
using System.Collections;

using Jalderia.Base;

namespace Jalderia.ObjectModel.Directory
{
    [Serializable]
    public sealed class Endpoint
    {
        public Guid EndpointId;
        public string Name;
        public string Description;
        public EndpointType EndpointType;
        public DateTime CreationTime;
        public DateTime ModificationTime;
        public string Host;
        public Int64 Port;
        public long RestPort;
        public Hashtable Properties;

        public string CertificateId { get; set; }
    }
}
