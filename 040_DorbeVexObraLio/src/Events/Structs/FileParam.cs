/*
 * Mutable pair of a file path and its size in bytes.
 */
namespace DorbeVex.ObraLio.Events.Structs
{
    public struct FileParam
    {
        public string path;
        public long size;

        public FileParam(string path, long size)
        {
            this.path = path;
            this.size = size;
        }
    }
}
