namespace VALSAFEN.Client.Core.Engine
{
    /// <summary>
    /// A number of files and their size in bytes, as the backup statistics report them.
    /// </summary>
    public class Total
    {
        public Total(long count, long size)
        {
            TotalCount = count;
            TotalSize = size;
        }

        public long TotalCount { get; }

        public long TotalSize { get; }
    }
}
