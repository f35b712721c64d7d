/*
 * Operation settings that hand out loggers, named by their owner, from one shared
 * SdkLoggerFactory.
 */
using Operations.Logger;
using Operations.Settings;

namespace VALSAFEN.SDK.Logging
{
    internal class SdkOperationSettings : OperationsSettings
    {
        public SdkLoggerFactory LoggerFactory { get; }

        public SdkOperationSettings()
        {
            this.LoggerFactory = new SdkLoggerFactory();
        }

        public override Operations.Logger.ILog GetLog(object owner)
        {
            // A null owner yields the logger name None.
            return LoggerFactory.GetLogger(owner?.ToString() ?? "None");
        }

        public override Operations.Logger.ILog GetLog<TOwner>()
        {
            // Uses the type's short Name, without its namespace.
            return LoggerFactory.GetLogger(typeof(TOwner).Name);
        }
    }
}
