namespace Rmb2.Interop.PublicTypes.InteropEnums
{
    // Managed forms of rmb2lib's settings. The native values are not known here: each enum has
    // distinct values from zero, and a native value they do not name is refused by
    // InteropHelper.GetCheckedValue.

    /// <summary>Processor platform of the recovery media (the values of Rmb2Platform).</summary>
    public enum Platform : uint
    {
        Undefined = 0,
        X86 = 1,
        X64 = 2,
    }

    /// <summary>Whether an optional step of the recovery environment runs.</summary>
    public enum WorkingMode : uint
    {
        Disabled = 0,
        Enabled = 1,
    }

    /// <summary>How the recovery environment obtains its IP address.</summary>
    public enum ObtainAnIpWay : uint
    {
        Automatically = 0,
        Manually = 1,
    }

    /// <summary>Whether the recovery environment sets a host name of its own.</summary>
    public enum SetHostnameMode : uint
    {
        Default = 0,
        Specified = 1,
    }

    /// <summary>How the infrastructure server is specified to a client-driven recovery.</summary>
    public enum InfrastructureServerWay : uint
    {
        Automatically = 0,
        Manually = 1,
    }

    /// <summary>Kind of the custom image the media is built from.</summary>
    public enum ImageType : uint
    {
        Default = 0,
        Custom = 1,
    }

    /// <summary>Platform of a custom image.</summary>
    public enum ImagePlatform : uint
    {
        Undefined = 0,
        X86 = 1,
        X64 = 2,
    }

    /// <summary>Architecture of a custom image.</summary>
    public enum ImageArchitecture : uint
    {
        Undefined = 0,
        X86 = 1,
        Amd64 = 2,
    }

    /// <summary>Where the recovery media is written.</summary>
    public enum TargetType : uint
    {
        Iso = 0,
        Removable = 1,
        Folder = 2,
    }

    /// <summary>How the Windows AIK/ADK is looked for.</summary>
    public enum WaikSearchMode : uint
    {
        Automatically = 0,
        SpecifiedPath = 1,
    }
}
