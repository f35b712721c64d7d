using System;
using JetBrains.Annotations;
using Operations.Logger;

namespace Operations.Settings
{
    /// <summary>
    /// Where operations take the log of their owner: Operation.Settings. A program (the SDK, for one)
    /// assigns its own subclass to send the logs of every operation to its own loggers; by default
    /// they come from the log manager of the shared context.
    /// </summary>
    public class OperationsSettings
    {
        public virtual ILog GetLog([NotNull] object owner)
        {
            return Context.I.LogManager.GetLog(owner.GetType());
        }

        public virtual ILog GetLog<TOwner>()
        {
            return Context.I.LogManager.GetLog<TOwner>();
        }
    }
}
