/*
 * Serializable key-value data item: a numeric source, a string payload and a name from a fixed
 * enum, plus nested enums for processor architecture and product type. Nothing in the class
 * converts Data to those enums.
 */
using System;

namespace Jalderia.ObjectModel.HyperV
{
    [Serializable]
    public class KvpExchangeDataItem
    {
        #region Properties

        public UInt16 Source { get; set; }
        public String Data { get; set; }
        public DataItemName Name { get; set; }

        #endregion Properties

        #region Types

        /// <summary>
        /// Members are numbered implicitly from 0 (CSDVersion) to 23 (SuiteMask), so inserting or
        /// reordering members changes the numbers of every later member.
        /// </summary>
        [Serializable]
        public enum DataItemName : int
        {
            CSDVersion,
            FullyQualifiedDomainName,
            IntegrationServicesVersion,
            NetworkAddressIPv4,
            NetworkAddressIPv6,
            OSBuildNumber,
            OSEditionId,
            OSName,
            OSMajorVersion,
            OSMinorVersion,
            OSPlatformId,
            OSVersion,
            OSVendor,
            OSSignature,
            OSDistributionData,
            OSDistributionName,
            OSKernelVersion,
            ProcessorArchitecture,
            ProductType,
            RDPAddressIPv4,
            RDPAddressIPv6,
            ServicePackMajor,
            ServicePackMinor,
            SuiteMask
        }

        /// <summary>
        /// Values are explicit, so member order does not affect them; x86_64 is the only negative
        /// value.
        /// </summary>
        [Serializable]
        public enum ProcessorArchitectureData : int
        {
            x86_64 = -1,
            IntelX86 = 0,
            Ia64 = 6,
            Amd64 = 9
        }

        [Serializable]
        public enum ProductTypeData : int
        {
            Workstation = 1,
            DomainController = 2,
            Server = 3
        }

        #endregion Types
    }
}
