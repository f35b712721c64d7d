using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.SharedContext
{
    /// <summary>
    /// What the process shares through Context.I: the log manager and the install folder.
    /// </summary>
    public interface ISharedContext
    {
        ISharedLogManager LogManager { get; }

        string ApplicationFolder { get; }
    }
}
