/*
 * Describes one installed client to the server: the owning entity, operating system details,
 * application and product versions, IP address and installation id. It also carries the user and
 * machine names, install path, runtime and PowerShell versions, and build info. Eight members are
 * marked required, so a message lacking any of those elements fails deserialization instead of
 * yielding defaults.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.ProductActivation;

namespace VALSAFEN.Contracts.Pelnotia.ClientApplication
{
    [DataContract(Namespace = "dorbevex.com")]
    public class ClientInfo
    {
        [DataMember(IsRequired = true)]
        public int EntityID { get; set; }

        [DataMember(IsRequired = false)]
        public string OperatingSystem { get; set; }

        [DataMember(IsRequired = false)]
        public string OsVersion { get; set; }

        /// <summary>
        /// System.Version is a serializable class, so a missing element leaves this property null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public Version ApplicationVersion { get; set; }

        [DataMember(IsRequired = false)]
        public string IpAddress { get; set; }

        [DataMember(IsRequired = true)]
        public Guid InstallationId { get; set; }

        [DataMember(IsRequired = true)]
        public string UserName { get; set; }

        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        [DataMember(IsRequired = true)]
        public string ProductName { get; set; }

        [DataMember(IsRequired = true)]
        public string ProductVersion { get; set; }

        [DataMember(IsRequired = true)]
        public OsType OsType { get; set; }

        [DataMember(IsRequired = true)]
        public OsBits OsBits { get; set; }

        [DataMember(IsRequired = false)]
        public string OsServicePack { get; set; }

        [DataMember(IsRequired = false)]
        public string OsCulture { get; set; }

        /// <summary>
        /// OsWinProductType, OsWinSuiteMask and ProductBuildForEntityId are plain numbers, so when
        /// absent they read as 0, the same as an explicit zero.
        /// </summary>
        [DataMember(IsRequired = false)]
        public long OsWinProductType { get; set; }

        [DataMember(IsRequired = false)]
        public long OsWinSuiteMask { get; set; }

        [DataMember(IsRequired = false)]
        public string InstallationDir { get; set; }

        [DataMember(IsRequired = false)]
        public string ClrVersion { get; set; }

        [DataMember(IsRequired = false)]
        public string ProductBuildType { get; set; }

        [DataMember(IsRequired = false)]
        public int ProductBuildForEntityId { get; set; }
        
        [DataMember(IsRequired = false)]
        public string PowerShellVersion { get; set; }
    }
}
