namespace VALSAFEN.Client.Core.Web
{
    /// <summary>
    /// The operating system family of the host, as AppInfo reports it (InfiniscaleServer maps it to
    /// the server's OsType).
    /// </summary>
    public enum OsPlatform
    {
        Windows,
        OSX,
        Linux,
        Unix,
        iOS,
        Android,
        WinPhone
    }
}
