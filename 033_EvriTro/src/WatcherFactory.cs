/*
 * Creates file and folder watchers by handing the full path to each watcher class's static Create.
 */
using EvriTro.Watchers;

namespace EvriTro {
   public class WatcherFactory : IWatcherFactory {
      public IFileWatcher CreateFileWatcher( string fullPath ) { return Watchers.FileWatcher.Create( fullPath ) ; }
      public IFolderWatcher CreateFolderWatcher( string fullPath ) { return Watchers.FolderWatcher.Create( fullPath ) ; }
   }
}
