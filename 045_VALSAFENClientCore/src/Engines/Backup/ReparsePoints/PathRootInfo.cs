/*
 * Holds a path root together with an optional NTFS form of it, preferring the NTFS form when it is
 * set and counting the pair as empty when neither is set.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.ReparsePoints
{
    public struct PathRootInfo
    {
        public PathRootInfo(string rootPath, string ntfsRootPath)
            : this()
        {
            RootPath = rootPath;
            NtfsRootPath = ntfsRootPath;
        }

        public string RootPath { get; }

        public string NtfsRootPath { get; }

        public string NtfsRootOrRootPath => NtfsRootPath ?? RootPath;

        public bool IsEmpty => string.IsNullOrEmpty(NtfsRootOrRootPath);

        public static PathRootInfo Empty => new PathRootInfo(null, null);
    }
}
