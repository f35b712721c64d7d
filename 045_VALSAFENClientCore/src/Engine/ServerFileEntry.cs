/*
 * Pairs a file's hash entry with the name it is stored under on the server. Entry is read through
 * the hash entry, while Size and CRC32 are set by UploadStream when it is disposed.
 */
namespace VALSAFEN.Client.Core.Engine
{
    public class ServerFileEntry
    {
        private readonly FileEntryHash entryHash;
        private readonly string name;

        public ServerFileEntry(FileEntryHash entryHash, string name)
        {
            this.entryHash = entryHash;
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public FileEntryHash EntryHash
        {
            get { return entryHash; }
        }

        public FileEntry Entry
        {
            get { return entryHash.Entry; }
        }

        public long Size { get; set; }

        public int CRC32 { get; set; }
    }
}
