namespace Jalderia.Base.Rmb
{
    /// <summary>
    /// Определяет тип платформы для RMB Image
    /// </summary>
    public enum RmbPlatform
    {
        /// <summary>
        /// Undefined is 0, the default for an unset field. The other members follow in list order.
        /// </summary>
        Undefined,

        X86,

        X64,

        Linux,

        LinuxX64,
        Amd64 = X64,
    }
}
