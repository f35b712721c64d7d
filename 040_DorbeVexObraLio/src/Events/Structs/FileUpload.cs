/*
 * Pairs a file's path and size with a long named uploaded.
 */
namespace DorbeVex.ObraLio.Events.Structs
{
    public struct FileUpload
    {
        public FileParam file;
        public long uploaded;

        public FileUpload(FileParam file, long uploaded)
        {
            this.file = file;
            this.uploaded = uploaded;
        }
    }
}
