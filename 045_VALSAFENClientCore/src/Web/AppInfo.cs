/*
 * Plain data holder for the client installation: its identity and folder, the machine, the
 * operating system, the product build and the runtime and PowerShell versions. Every property has
 * a public getter and setter and nothing here fills them, so any value stays at its default until
 * a caller sets it.
 */
using System;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Events;

namespace VALSAFEN.Client.Core.Web
{
    class AppInfo : IAppInfo
    {
        public Guid InstallationId { get; set; }
        public string InstallationDir { get; set; }
        public int EntityID { get; set; }

        public string ComputerName { get; set; }

        public string OperatingSystem { get; set; }

        public OsPlatform OsPlatform { get; set; }

        public string OsVersion { get; set; }

        public bool OsIs64Bits { get; set; }

        public string OsServicePack { get; set; }

        public string OsCulture { get; set; }

        public long OsWinProductType { get; set; }

        public long OsWinSuiteMask { get; set; }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        public string ProductBuildType { get; set; }

        public int ProductBuildForEntityId { get; set; }

        public string ClrVersion { get; set; }

        public string PowerShellVersion { get; set; }
    }
}
