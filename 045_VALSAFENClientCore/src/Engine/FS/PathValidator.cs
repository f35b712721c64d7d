namespace VALSAFEN.Client.Core.Engine.FS
{
    public static class PathValidator
    {
        /// <summary>
        /// Writes a Mac client path in Windows form, as the server keeps it: each '/' becomes '\'.
        /// A null or empty path is returned as it is.
        /// </summary>
        public static string WindomizePath(string path)
        {
            return string.IsNullOrEmpty(path) ? path : path.Replace('/', '\\');
        }
    }
}
