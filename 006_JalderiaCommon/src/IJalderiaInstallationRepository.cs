/*
 * Serves installation packages. Products and packages are listed per version, optionally narrowed
 * by a JalderiaComputerRole or a role mask string. Versions are listed per product or per package.
 * A package is returned as a Stream, with its file name passed back through an out parameter.
 */
using System;
using System.IO;
using Jalderia.Base;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaInstallationRepository
    {
        /// <summary>
        /// packageFilename is an out parameter, so it is assigned whenever GetPackage returns
        /// normally; both GetPackage overloads follow this pattern.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        Stream GetPackage(Guid productId, string version, out String packageFilename);

        [AllowedRole(Permission.ReadOnly)]
        Guid[] EnumProducts(string version);

        [AllowedRole(Permission.ReadOnly)]
        Guid[] EnumProducts(string version, JalderiaComputerRole role);

        [AllowedRole(Permission.ReadOnly)]
        Guid[] EnumProducts(string version, string roleMask);

        [AllowedRole(Permission.ReadOnly)]
        string[] EnumVersions(Guid productId);

        [AllowedRole(Permission.ReadOnly)]
        JalderiaInstallationPackage[] EnumPackages(string version);

        [AllowedRole(Permission.ReadOnly)]
        JalderiaInstallationPackage[] EnumPackages(string version, JalderiaComputerRole role);

        [AllowedRole(Permission.ReadOnly)]
        JalderiaInstallationPackage[] EnumPackages(string version, string roleMask);

        [AllowedRole(Permission.ReadOnly)]
        string[] EnumVersions(JalderiaInstallationPackage packageInfo);

        [AllowedRole(Permission.ReadOnly)]
        Stream GetPackage(JalderiaInstallationPackage packageInfo, out String packageFilename);
    }
}
