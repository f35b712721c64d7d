/*
 * Subscribes to unhandled app-domain exceptions and to unobserved task exceptions. Each one is
 * written to the Windows Application event log with an AppInfo header, and then each inner
 * exception is logged as Fatal. Every step has its own catch, so a failure while reporting falls
 * back to console output and never throws from a handler. Calling
 * StartListenForUnhandledExceptions more than once adds the handlers again, and each exception is
 * then reported once per subscription.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Logging
{
	public static class UnhandledExceptionsLogger
	{
		public static void StartListenForUnhandledExceptions()
		{
			AppDomain.CurrentDomain.UnhandledException += LogAppDomainUnhandledException;
			TaskScheduler.UnobservedTaskException += LogUnobservedTaskException;
		}

		private static void LogAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				// Flattening turns nested aggregates into one list, so each inner exception gets
				// its own Fatal entry.
				AggregateException aggregate = (e.ExceptionObject as AggregateException);
				if (aggregate != null)
				{
					var exceptions = aggregate.Flatten().InnerExceptions;
					LogExceptionsToEventLog(exceptions);
					ILog log = LogManager.GetLog<AppDomain>();
					foreach (var error in exceptions)
					{
						log.Fatal(error.ToString());
					}
				}
				else
				{
					// ExceptionObject can be a non-Exception object, and such an object is not
					// logged here.
					Exception exception = (e.ExceptionObject as Exception);
					if (exception != null)
					{
						LogExceptionsToEventLog(new[] { exception });
						LogManager.GetLog<AppDomain>().Fatal(exception.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(e.ExceptionObject);
				Console.WriteLine("Failed to write exception to log - {0}", ex);
			}
		}

		private static void LogUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			// Marked observed before anything else, so the runtime treats the exception as handled
			// even if the logging below fails.
			e.SetObserved();
			try
			{
				var exceptions = e.Exception.Flatten().InnerExceptions;
				LogExceptionsToEventLog(exceptions);
				ILog log = LogManager.GetLog<TaskScheduler>();
				foreach (var exception in exceptions)
				{
					log.Fatal(exception.ToString());
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(e.Exception);
				Console.WriteLine("Failed to write exception to log - {0}", ex);
			}
		}

		private static void LogExceptionsToEventLog(IEnumerable<Exception> errors)
		{
			try
			{
				AppInfo appInfo = AppInfo.Get();
				using (EventLog eventLog = new EventLog("Application"))
				{
					// Uses "Application Error" as the source when no name is available or the
					// source could not be registered.
					eventLog.Source = (CreateNewEventSource("Application", (appInfo.ProductName ?? appInfo.AssemblyName)) ?? "Application Error");
					StringBuilder builder = new StringBuilder();
					foreach (var error in errors)
					{
						builder.AppendLine(error.ToString());
					}
					eventLog.WriteEntry(string.Format("{0}{1}", appInfo, builder), EventLogEntryType.Error);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}
		}

		/// <summary>
		/// Returns sourceName if the source already exists or was just created. Returns null for an
		/// empty name or a SecurityException; any other exception goes to the caller's catch.
		/// </summary>
		private static string CreateNewEventSource(string logName, string sourceName)
		{
			try
			{
				if (!string.IsNullOrEmpty(sourceName))
				{
					if (!EventLog.SourceExists(sourceName))
					{
						EventLog.CreateEventSource(sourceName, logName);
					}
					return sourceName;
				}
			}
			catch (System.Security.SecurityException ex)
			{
				Console.WriteLine(ex);
			}
			return null;
		}
	}
}
