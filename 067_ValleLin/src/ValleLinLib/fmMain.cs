using System;
using System.Threading;
using System.Windows.Forms;
using Operations.Logger;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Schedule;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Common.Exceptions;
using ValleLin;

namespace ValleLinLib
{
	/// <summary>
	/// The start of ValleLin.exe: logging, databases and web services, the global exception
	/// handlers, then the client's context, which signs in and opens the views, on the UI message
	/// loop. "ValleLin.exe scheduleupdatenotifier" (run by the installer, which waits for it) only
	/// creates the update notifier's task.
	/// </summary>
	public static class fmMain
	{
		private static ILog Log;

		public static void ApplicationStart(string[] args)
		{
			Design.Mode = false;
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.ThreadException += Application_ThreadException;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

			Bootstrapper.SetupLogger();
			Log = Context.I.LogManager.GetLog(typeof(fmMain));

			if (args.Length > 0 && args[0].Equals("scheduleupdatenotifier", StringComparison.OrdinalIgnoreCase))
			{
				BackupScheduler.CreateTaskForUpdateNotifier(ScheduledTaskIdentity.Current().PrincipalName, false);
				return;
			}

			Bootstrapper.SetupDatabase();
			Bootstrapper.SetupWeb();
			LocalizationManager.SetAppCultureToCurrentThread();

			// The context hooks the WPF application's SessionEnding and ends the program through its
			// Shutdown, so the process has one; closing a window does not end it, and its exit ends
			// the message loop below.
			var wpfApplication = new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };

			ValleLinContext context;
			try
			{
				context = new ValleLinContext(args, AgentServiceClient.Instance);
			}
			catch (ApplicationShutdownException)
			{
				// An unauthorized build or a failed wizard sign-in: the context has already ended.
				return;
			}

			wpfApplication.Exit += (sender, e) => context.ExitThread();
			UIContextHolder.Context = context;
			Application.Run(context);
		}

		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				Exception exception = (Exception)e.ExceptionObject;
				Log?.Fatal(exception, "AppDomain.CurrentDomain.UnhandledException");
				MessageBox.Show(exception.Message, "ValleLin - Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Application.Exit();
			}
		}

		private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			Log?.Error(e.Exception, "Application.ThreadException");
			MessageBox.Show(e.Exception.Message, "ValleLin - Application Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
