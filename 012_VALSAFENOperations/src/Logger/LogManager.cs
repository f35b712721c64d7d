using System;

namespace Operations.Logger
{
    /// <summary>
    /// The logs of the process, handed out by the log manager of the shared context (Context.I).
    /// </summary>
    public static class LogManager
    {
        public static ILog NullLog
        {
            get { return Context.I.LogManager.NullLog; }
        }

        public static ILog GetLog<T>()
        {
            return Context.I.LogManager.GetLog<T>();
        }

        public static ILog GetLog(Type type)
        {
            return Context.I.LogManager.GetLog(type);
        }

        public static ILog GetLog(string name)
        {
            return Context.I.LogManager.GetLog(name);
        }

        public static ILog GetFileLog(string name)
        {
            return Context.I.LogManager.GetFileLog(name);
        }
    }
}
