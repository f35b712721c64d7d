/*
 * Reads the machine name and its domain, either from Active Directory or from the network
 * settings; the Active Directory lookups swallow every exception and fall back to false or to the
 * machine name.
 */
using System;
using System.DirectoryServices.ActiveDirectory;
using System.Net.NetworkInformation;

namespace VALSAFEN.Client.Core.Engines
{
    public static class Computer
    {
        /// <summary>
        /// Any exception, including the one thrown when the computer has no domain, gives false.
        /// </summary>
        public static bool IsInDomain()
        {
            try
            {
                using (var domain = System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain())
                {
                    return domain != null;
                }
            }
            catch (ActiveDirectoryObjectNotFoundException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first dot-separated label of the domain name, e.g. a.b.c gives a; an empty
        /// name, an empty first label or any exception falls back to the machine name.
        /// </summary>
        public static string GetDomainName()
        {
            try
            {
                var name = System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain().Name;
                if (!string.IsNullOrEmpty(name))
                {
                    var parts = name.Split('.');
                    if (!string.IsNullOrEmpty(parts[0]))
                    {
                        return parts[0];
                    }
                }
            }
            catch (Exception)
            {
            }
            return Environment.MachineName;
        }

        public static string GetFQDNComputerName()
        {
            return string.Format("{0}.{1}", GetComputerName(), GetDomainNameFromNetwork());
        }

        public static string GetDomainNameFromNetwork()
        {
            return IPGlobalProperties.GetIPGlobalProperties().DomainName;
        }

        public static string GetComputerName()
        {
            return Environment.MachineName;
        }
    }
}
