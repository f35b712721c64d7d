/*
 * Recovery-failure event whose read-only payload holds path, error text and size. The constructor
 * takes size before error.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events.FileFolder {
    public class FileRecoveryFailed : Event<FileRecoveryFailedArgs> { }

    public class FileRecoveryFailedArgs {
        public FileRecoveryFailedArgs( string path, long size, string error ) {
            Path = path;
            Error = error;
            Size = size;
        }

        public string Path { get; private set; }
        public string Error { get; private set; }
        public long Size { get; private set; }
    }
}
