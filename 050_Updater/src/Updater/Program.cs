using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Updater
{
	/// <summary>
	/// Updater.exe, started by the application's UpdaterApplicationWrapper (051) as
	/// <c>Updater.exe HasUpdate|CheckAndUpdate "&lt;command.xml&gt;"</c>.
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			Console.OutputEncoding = new System.Text.UTF8Encoding(false);
			// 051 runs a copy from the temporary folder: the client's assemblies are loaded from the
			// application folder the command names (AppPath).
			string appPath = args.Length > 1 ? ReadAppPath(args[1]) : null;
			if (!string.IsNullOrEmpty(appPath))
			{
				AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
				{
					var file = Path.Combine(appPath, new AssemblyName(e.Name).Name + ".dll");
					return File.Exists(file) ? Assembly.LoadFrom(file) : null;
				};
			}

			return Run(args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int Run(string[] args)
		{
			return UpdaterEngine.Run(args, Console.Out);
		}

		private static string ReadAppPath(string commandFilePath)
		{
			try
			{
				var document = new XmlDocument();
				document.Load(commandFilePath);
				return document.DocumentElement?["AppPath"]?.InnerText;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
