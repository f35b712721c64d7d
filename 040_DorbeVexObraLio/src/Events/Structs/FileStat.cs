/*
 * Mutable pair of a file path and the Contracts FileStatus reported for it.
 */
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio.Events.Structs
{
    public struct FileStat
    {
        public string path;
        public FileStatus status;

        public FileStat(string path, FileStatus status)
        {
            this.path = path;
            this.status = status;
        }
    }
}
