using System;

namespace ValleLin
{
	/// <summary>
	/// The command line of ValleLin.exe. Switches, in any order and case: "-login NAME" and
	/// "-password PASSWORD" (a wizard launch, which signs in with them), "-env NAME" (the environment
	/// to switch to), "-silent", "-silentdev" (silent mode in development: the logger is tested),
	/// "-newthread", "-localbackup PATH" and "-exchange" (the home page shows Exchange backup).
	/// Unknown words are ignored.
	/// </summary>
	internal sealed class ValleLinArgs
	{
		public ValleLinArgs(string[] args)
		{
			args = args ?? new string[0];
			for (int i = 0; i < args.Length; i++)
			{
				// A switch that takes a value reads the next word; at the end of the line it gets none.
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i].ToLowerInvariant())
				{
					case "-login": Login = value; i++; break;
					case "-password": Password = value; i++; break;
					case "-env": Environment = value; i++; break;
					case "-localbackup": LocalBackupFilePath = value; i++; break;
					case "-silent": SilentMode = true; break;
					case "-silentdev": SilentModeInDevelopment = true; break;
					case "-newthread": NewThread = true; break;
					case "-exchange": ForceShowExchange = true; break;
				}
			}
		}

		public string Login { get; }

		public string Password { get; }

		/// <summary>
		/// A launch that names a login runs the wizard start: it signs in with the login and password
		/// given here instead of the stored ones.
		/// </summary>
		public bool ShouldRunWizard => !String.IsNullOrEmpty(Login);

		public bool SilentMode { get; }

		public bool SilentModeInDevelopment { get; }

		public bool NewThread { get; }

		public string Environment { get; }

		public string LocalBackupFilePath { get; set; }

		public bool ForceShowExchange { get; }
	}
}
