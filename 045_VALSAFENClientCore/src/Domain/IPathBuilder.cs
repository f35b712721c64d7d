namespace VALSAFEN.Client.Core.Domain
{
    /// <summary>
    /// Builds data units one path segment at a time.
    /// </summary>
    public interface IPathBuilder
    {
        /// <summary>
        /// Position is the index of the segment. last marks the final segment of the path.
        /// </summary>
        DataUnit NewDataUnit(string name, int position, bool last);
    }
}
