namespace VALSAFEN.Client.Core.Engine.Filters
{
    /// <summary>
    /// Decides whether an enumerated entry goes into the backup.
    /// </summary>
    public interface IFileFilter
    {
        bool SatisfiedWith(FileEntry entry);
    }
}
