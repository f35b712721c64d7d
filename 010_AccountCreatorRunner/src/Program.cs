/*
 * Console entry point that prepares logging, database and web access, then runs one AccountCreator
 * pass.
 */
using System;
using System.Reflection;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;
using DorbeVex.Client.Library;

namespace AccountCreatorRunner
{
    class Program
    {
        private static ILog log = LogManager.NullLog;
        static void Main(string[] args)
        {
            // The handler is registered before logger setup, and because log starts as NullLog,
            // the handler can log even before setup finishes.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            Bootstraper.SetupLogger();
            log = LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

            // Database and web setup must come before AccountCreator, whose constructor and
            // service calls rely on them.
            Bootstraper.SetupDatabase();
            Bootstraper.SetupWeb();
            AccountCreator creator = new AccountCreator();
            creator.Run();
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            log.Error(e.ExceptionObject);
        }
    }
}
