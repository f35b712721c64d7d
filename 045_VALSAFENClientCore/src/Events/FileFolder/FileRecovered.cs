/*
 * Defines the bus event for a recovered file and its payload of path, size, modification date and
 * a Skipped flag; the setters are private, so values are fixed at construction.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using System;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FileRecovered : Event<FileRecoveredArgs>
    {
    }

    public class FileRecoveredArgs
    {
        public FileRecoveredArgs(string path, long size, DateTime modifyDate, bool skipped)
        {
            Path = path;
            Size = size;
            ModifyDate = modifyDate;
            Skipped = skipped;
        }

        public string Path { get; private set; }
        public long Size { get; private set; }
        public DateTime ModifyDate { get; private set; }
        public bool Skipped { get; private set; }
    }
}
