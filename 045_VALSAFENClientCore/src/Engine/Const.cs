namespace VALSAFEN.Client.Core.Engine
{
    /// <summary>
    /// Fixed sizes the upload engine reports progress by.
    /// </summary>
    internal static class Const
    {
        internal static class File
        {
            public const long HalfMegabyte = 524288L;
        }
    }
}
