namespace Rmb2.Interop.PublicTypes.NativeEnums
{
    /// <summary>
    /// Result of an rmb2lib call. Success is zero; the other codes' native values are not known
    /// here, so they take distinct values after it.
    /// </summary>
    public enum Rmb2ResultCode : uint
    {
        RMB2_RESULT_SUCCESS = 0,
        RMB2_UNKNOWN_ERROR,
        RMB2_BUFFER_TOO_SMALL,
        RMB2_VOLUME_FIND_ERROR,
    }

    /// <summary>
    /// Platform as rmb2lib reports it; the values are those of InteropEnums.Platform, which it is
    /// converted to by value.
    /// </summary>
    public enum Rmb2Platform : uint
    {
        RMB2_PLATFORM_UNDEFINED = 0,
        RMB2_PLATFORM_X86 = 1,
        RMB2_PLATFORM_X64 = 2,
    }
}
