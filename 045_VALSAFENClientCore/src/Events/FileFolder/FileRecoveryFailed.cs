/*
 * Defines the bus event for a file whose recovery failed, with a payload of path, size and error
 * text fixed at construction through private setters.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FileRecoveryFailed : Event<FileRecoveryFailedArgs>
    {
    }

    public class FileRecoveryFailedArgs
    {
        public FileRecoveryFailedArgs(string path, long size, string error)
        {
            Path = path;
            Error = error;
            Size = size;
        }

        public string Path { get; private set; }
        public string Error { get; private set; }
        public long Size { get; private set; }
    }
}
