namespace VALSAFEN.Client.Core.Recovery
{
    /// <summary>
    /// Decides where a file goes when its original path is not known.
    /// </summary>
    public interface IUndefinedOriginalPathResolver
    {
        UndefinedOriginalPathActionBase ResolveFileAction(string path);
    }

    public interface IUndefinedOriginalPathActionSave
    {
        string RecoveryPath { get; }
        bool OriginalPathInclude { get; }
    }
}
