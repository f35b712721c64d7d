using Operations.Logger;
using VALSAFEN.Client.Core.Logging;

namespace VALSAFEN.SharedContext.Logging
{
    /// <summary>
    /// The log manager of the shared context: the logs, the switches for extra logging and the
    /// event aggregator that operations publish on.
    /// </summary>
    public interface ISharedLogManager : ILogManager
    {
        LogSettings LogSettings { get; }

        Caliburn.Micro.IEventAggregator EventAggregator { get; }

        void Setup(LoggerFactoryBase fact);
    }
}
