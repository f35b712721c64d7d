/*
 * Recovered-file event with a payload of path, size, modification date and a Skipped flag. All
 * four are set once in the constructor and are read-only afterwards.
 */
using DorbeVex.Common.EventBus;
using System;

namespace DorbeVex.Common.Events.FileFolder {
    public class FileRecovered : Event<FileRecoveredArgs> { }

    public class FileRecoveredArgs {
        public FileRecoveredArgs( string path, long size, DateTime modifyDate, bool skipped ) {
            Path = path;
            Size = size;
            ModifyDate = modifyDate;
            Skipped = skipped;
        }

        public string Path { get; private set; }
        public long Size { get; private set; }
        public Boolean Skipped{ get; private set; }
        public DateTime ModifyDate { get; private set; }
    }
}
