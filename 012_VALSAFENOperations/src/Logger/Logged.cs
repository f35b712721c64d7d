using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using JetBrains.Annotations;

namespace Operations.Logger
{
    /// <summary>
    /// Base of a class that logs: Log is the log of the runtime type, taken from the shared log
    /// manager on first use; OperationOrLog writes into the operation that runs on this thread, or
    /// into Log when none runs. Neither is settings data, so the XML serializer skips both.
    /// </summary>
    public abstract class Logged : ILogged
    {
        private ILog _log;

        [NotNull, XmlIgnore]
        public ILog Log
        {
            get { return _log ?? (_log = Context.I.LogManager.GetLog(GetType())); }
            protected set { _log = value; }
        }

        [NotNull, XmlIgnore]
        public ILog OperationOrLog
        {
            get { return (ILog)Operation.Current ?? Log; }
        }
    }

    /// <summary>
    /// Logged with a log of T that static members reach too.
    /// </summary>
    public abstract class Logged<T> : Logged
    {
        private static ILog _staticLog;

        [NotNull]
        protected static ILog StaticLog
        {
            get { return _staticLog ?? (_staticLog = Context.I.LogManager.GetLog<T>()); }
        }

        /// <summary>
        /// An operation of static code, named after the calling member and written to StaticLog.
        /// </summary>
        [NotNull]
        protected static Operation StaticOperation(long howLong = 0, [CallerMemberName] string @do = null)
        {
            return typeof(T).Operation(howLong, @do, log: StaticLog);
        }
    }
}
