namespace DorbeVex.Client.Library.Core
{
    /// <summary>
    /// Contains a path to a file/folder that does not actually exist, only a temporary name was created for this purpose.
    /// </summary>
    public interface ITemporary
    {
        /// <summary>
        /// Gets the path.
        /// </summary>
        string Path { get; }

    }
}
