/*
 * Extends ILog with a read-only Name that identifies the logger.
 */
namespace VALSAFEN.SharedContext.Logging
{
    public interface INamedLog : ILog
    {
        string Name { get; }
    }
}
