using System;

namespace Operations.Logger
{
    /// <summary>
    /// Hands out the logs of the process: one log per type or name.
    /// </summary>
    public interface ILogManager
    {
        ILog NullLog { get; }

        ILog GetLog<T>();

        ILog GetLog(Type type);

        ILog GetLog(string name);

        ILog GetFileLog(string name);
    }
}
