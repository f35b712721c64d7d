using System;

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
			return UpdaterEngine.Run(args, Console.Out);
		}
	}
}
