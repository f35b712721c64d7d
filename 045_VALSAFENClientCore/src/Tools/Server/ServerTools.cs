/*
 * Detects whether the Exchange and SQL Server VSS writers are present. The static ServerTools
 * facade picks one engine the first time the type is used: ServerToolsEngineImpl for an
 * administrator process, otherwise ServerToolsEngineWithSDK. It then forwards both queries to that
 * engine. ServerToolsEngineImpl caches each answer in static fields and asks VSS again only when
 * its stopwatch says the cached value is stale.
 */
using System.Diagnostics;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Tools.Server
{
    /// <summary>
    /// Certain MS products detection fuctions
    /// </summary>
    public static class ServerTools
    {
        private static readonly ServerToolsEngine ServerToolsEngine;

        /// <summary>
        /// The administrator check runs once per process, so a later change in rights does not
        /// switch the engine.
        /// </summary>
        static ServerTools()
        {
            ServerToolsEngine = DorbeVex.Client.Library.Core.Impersonation.WindowsUserContext.AmIAdministrator()
                                                        ? new ServerToolsEngineImpl()
                                                        : new ServerToolsEngineWithSDK() as ServerToolsEngine;
        }

        public static bool IsMSSqlPresent()
        {
            return ServerToolsEngine.GetIsMSSqlPresent();
        }

        public static bool IsMSExchangePresent()
        {
            return ServerToolsEngine.GetIsMSExchangePresent();
        }
    }

    public abstract class ServerToolsEngine: Logged
    {
        public abstract bool GetIsMSExchangePresent();
        public abstract bool GetIsMSSqlPresent();
    }

    public class ServerToolsEngineImpl : ServerToolsEngine
    {
        private const long CheckIntervalIfPresentMs = 300000;       // 5 minutes
        private const long CheckIntervalIfNotPresentMs = 15000;     // 15 seconds

        private static bool _msExchangePresent;
        private static bool _msSqlPresent;

        private static readonly Stopwatch CheckMSExchangeSw = new Stopwatch();
        private static readonly Stopwatch CheckMSSqlSw = new Stopwatch();

        public override bool GetIsMSExchangePresent()
        {
            // A fresh query runs on the first call, when the stopwatch has not started yet. It
            // also runs once more than five minutes have passed, or after fifteen seconds when the
            // last answer was false. Example: a writer missing at t=0 is checked again at t=16 s,
            // and once it is found the next check waits until past t=5 min.
            if (!CheckMSExchangeSw.IsRunning
                || CheckMSExchangeSw.ElapsedMilliseconds > CheckIntervalIfPresentMs
                || (!_msExchangePresent &&
                    CheckMSExchangeSw.ElapsedMilliseconds > CheckIntervalIfNotPresentMs))
            {
                // Each query builds a throwaway VssBackup with a new Guid and disposes it right
                // after asking for the writer.
                using (var vssBackup = new VssBackup(true, System.Guid.NewGuid()))
                {
                    _msExchangePresent = vssBackup.WriterExists(OperationTypeWriterId.ExchangeWriterId);
                }
                CheckMSExchangeSw.Restart();
            }

            return _msExchangePresent;
        }

        public override bool GetIsMSSqlPresent()
        {
            if (!CheckMSSqlSw.IsRunning
                || CheckMSSqlSw.ElapsedMilliseconds > CheckIntervalIfPresentMs
                || (!_msSqlPresent &&
                    CheckMSSqlSw.ElapsedMilliseconds > CheckIntervalIfNotPresentMs))
            {
                using (var vssBackup = new VssBackup(true, System.Guid.NewGuid()))
                {
                    _msSqlPresent = vssBackup.WriterExists(OperationTypeWriterId.MsSqlWiterId);
                }
                CheckMSSqlSw.Restart();
            }

            return _msSqlPresent;
        }
    }
}
