namespace EvriTro.Events
{
    /// <summary>
    /// A rename from OldFullPath to FullPath.
    /// </summary>
    public class WatcherRenameEvent : WatcherEvent
    {
        public WatcherRenameEvent(string oldFullPath, string fullPath, string watchedPath, bool isFolder)
            : base(fullPath, watchedPath, isFolder)
        {
            OldFullPath = oldFullPath;
        }

        public string OldFullPath { get; }

        public override string ToString()
        {
            return $"{base.ToString()} renamed from \"{OldFullPath}\"";
        }
    }
}
