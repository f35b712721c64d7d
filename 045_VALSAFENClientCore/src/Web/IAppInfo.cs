using System;

namespace VALSAFEN.Client.Core.Web
{
    /// <summary>
    /// This installation and its host as sent to the servers (read off AppInfo).
    /// </summary>
    public interface IAppInfo
    {
        Guid InstallationId { get; }
        string InstallationDir { get; }
        int EntityID { get; }
        string ComputerName { get; }
        string OperatingSystem { get; }
        OsPlatform OsPlatform { get; }
        string OsVersion { get; }
        bool OsIs64Bits { get; }
        string OsServicePack { get; }
        string OsCulture { get; }
        long OsWinProductType { get; }
        long OsWinSuiteMask { get; }
        string ProductName { get; }
        string ProductVersion { get; }
        string ProductBuildType { get; }
        int ProductBuildForEntityId { get; }
        string ClrVersion { get; }
        string PowerShellVersion { get; }
    }
}
