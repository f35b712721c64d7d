using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;

using Updater.Logging;
using Updater.Shared;
using Updater.UpdateLogics;

using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SharedEverywhere.SignatureChecking;

namespace Updater
{
	/// <summary>
	/// The work of Updater.exe: <c>HasUpdate "&lt;command.xml&gt;"</c> or <c>CheckAndUpdate "&lt;command.xml&gt;"</c>
	/// (<see cref="UpdaterUpdateCommand"/>). Everything goes to the output the starting application reads:
	/// progress lines, the <c>Verdict:</c> line, <c>HasUpdate:&lt;version|False&gt;</c>, log lines, and
	/// <c>Updater:Completed</c> last.
	/// </summary>
	public static class UpdaterEngine
	{
		public const string CompletedLine = "Updater:Completed";

		public static int Run(string[] args, TextWriter output)
		{
			if (args.Length < 2 || !Enum.TryParse(args[0], out UpdaterCommands updaterCommand))
			{
				output.WriteLine("Usage: Updater.exe HasUpdate|CheckAndUpdate <command.xml>");
				return 2;
			}

			var command = UpdaterUpdateCommand.Read(args[1]);
			Enum.TryParse(command.LogLevel, out LogLvlContract logLevel);
			var log = new UpdaterLog(output, logLevel == LogLvlContract.None ? LogLvlContract.Info : logLevel);
			try
			{
				var exitCode = updaterCommand == UpdaterCommands.HasUpdate
					? HasUpdate(command, MachineFacts.Current(), log, output)
					: CheckAndUpdate(command, MachineFacts.Current(), log, output);
				return exitCode;
			}
			finally
			{
				output.WriteLine(CompletedLine);
				output.Flush();
			}
		}

		internal static int HasUpdate(UpdaterUpdateCommand command, MachineFacts machine, IUpdaterLog log, TextWriter output)
		{
			var resolution = Check(command, machine, log, output, out _);
			var selected = resolution?.SelectedVersion;
			output.WriteLine("HasUpdate:" + (selected != null ? selected.ProductVersion : bool.FalseString));
			return resolution == null ? 1 : 0;
		}

		internal static int CheckAndUpdate(UpdaterUpdateCommand command, MachineFacts machine, IUpdaterLog log, TextWriter output)
		{
			var resolution = Check(command, machine, log, output, out var channel);
			var selected = resolution?.SelectedVersion;
			if (selected == null)
			{
				return resolution == null ? 1 : 0;
			}

			var outcome = new UpdateOutcome
			{
				ProductName = command.ProductName,
				AccountName = command.AccountName,
				TargetVersion = selected.ProductVersion
			};
			try
			{
				output.WriteLine(new UpdateProgressEventArgs(0, UpdaterStages.UpdateStarted).ToConsoleLine());
				var packagePath = Download(channel.GetPackageUri(selected), command.ProductName, selected.ProductVersion, log, output);

				output.WriteLine(new UpdateProgressEventArgs(0, UpdaterStages.ApplyingUpdate, true).ToConsoleLine());
				var logic = selected.UpdateLogic;
				logic.ResolveEnvironmentVariables();
				VerifySignature(logic, packagePath, log);
				int? exitCode = Apply(logic, packagePath, log);

				outcome.Succeeded = exitCode == null || exitCode == 0;
				outcome.HasExitCode = exitCode != null;
				outcome.ExitCode = exitCode ?? 0;
				outcome.Summary = outcome.Succeeded ? $"Updated to {selected.ProductVersion}" : $"The installer exited with {exitCode}";
				output.WriteLine(new UpdateProgressEventArgs(100, UpdaterStages.ApplyingUpdate).ToConsoleLine());
				return outcome.Succeeded ? 0 : 1;
			}
			catch (Exception e)
			{
				log.Error(e, "Update to {0} failed", selected.ProductVersion);
				outcome.Succeeded = false;
				outcome.Summary = e.Message;
				return 1;
			}
			finally
			{
				outcome.CompletedUtc = DateTime.UtcNow;
				try
				{
					outcome.Write(null);
				}
				catch (Exception e)
				{
					log.Warn(e, "The outcome could not be written");
				}
			}
		}

		/// <summary>
		/// Reads the channel and writes the verdict line; null when the channel could not be read.
		/// </summary>
		private static UpdateResolution Check(UpdaterUpdateCommand command, MachineFacts machine, IUpdaterLog log, TextWriter output, out UpdateChannel channel)
		{
			channel = null;
			output.WriteLine(new UpdateProgressEventArgs(0, UpdaterStages.CheckingVersion, true).ToConsoleLine());
			using (var operation = log.Operation(LogLvlContract.Info, "Check " + command.ProductName))
			{
				try
				{
					channel = UpdateChannel.Load(command.BaseUri, command.ProductName);
				}
				catch (Exception e)
				{
					operation.Error(e);
					var gate = e is WebException ? UpdateGate.NoInternet : (UpdateGate?)null;
					var failed = gate.HasValue ? UpdateVerdict.CheckFailed(gate.Value, e.Message) : UpdateVerdict.CheckFailed(e.Message);
					output.WriteLine(failed.ToConsoleLine());
					return null;
				}

				var resolution = channel.Resolve(command, machine);
				log.Info("{0}: {1}", command.ProductName, resolution.Verdict);
				output.WriteLine(resolution.Verdict.ToConsoleLine());
				output.WriteLine(new UpdateProgressEventArgs(100, UpdaterStages.CheckingVersion).ToConsoleLine());
				return resolution;
			}
		}

		/// <summary>
		/// Downloads the package into the temp Updater folder, reporting progress when the size is known.
		/// </summary>
		internal static string Download(Uri packageUri, string productName, string productVersion, IUpdaterLog log, TextWriter output)
		{
			using (log.Operation(LogLvlContract.Info, "Download " + packageUri))
			{
				var folder = Path.Combine(Path.GetTempPath(), "Updater", productName, productVersion);
				Directory.CreateDirectory(folder);
				var packagePath = Path.Combine(folder, Path.GetFileName(packageUri.LocalPath));

				using (var response = WebRequest.Create(packageUri).GetResponse())
				using (var source = response.GetResponseStream())
				using (var target = File.Create(packagePath))
				{
					var length = response.ContentLength;
					var buffer = new byte[81920];
					long done = 0;
					int lastPercent = -1;
					int read;
					while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
					{
						target.Write(buffer, 0, read);
						done += read;
						var percent = length > 0 ? (int)(done * 100 / length) : 0;
						if (percent != lastPercent)
						{
							lastPercent = percent;
							output.WriteLine(new UpdateProgressEventArgs(percent, UpdaterStages.Downloading, length <= 0).ToConsoleLine());
						}
					}
				}

				return packagePath;
			}
		}

		/// <summary>
		/// A logic that runs the package checks its Authenticode signature first when the channel asks for it: the
		/// signer must chain to a trusted root and carry the subject the channel names (or, when it names none,
		/// the subject of the updater's own signer). Anything else throws and nothing is run.
		/// </summary>
		internal static void VerifySignature(UpdateLogicBase logic, string packagePath, IUpdaterLog log)
		{
			if (logic is UpdateLogicRunBase runLogic && runLogic.CheckSignature)
			{
				var signer = SignatureChecker.Check(packagePath, false, true, runLogic.CustomSignature);
				log.Info("Signature of {0}: {1}", packagePath, signer.Subject);
			}
		}

		/// <summary>
		/// Applies the package; the exit code of the program it ran, or null when it ran none.
		/// </summary>
		internal static int? Apply(UpdateLogicBase logic, string packagePath, IUpdaterLog log)
		{
			using (log.Operation(LogLvlContract.Info, "Apply " + logic.GetType().Name))
			{
				switch (logic)
				{
					case UpdateLogicRunMSI msi:
						return RunProcess("msiexec", $"/i \"{packagePath}\" {msi.InstallerCommandLineParameters} {msi.CommandLineParameters}", log);
					case UpdateLogicRunEXE exe:
						return RunProcess(packagePath, exe.CommandLineParameters, log);
					case UpdateLogicRunPSScript _:
						return RunProcess("powershell", $"-NoProfile -ExecutionPolicy Bypass -File \"{packagePath}\"", log);
					case UpdateLogicZipBundle zip:
						using (var archive = ZipFile.OpenRead(packagePath))
						{
							foreach (var entry in archive.Entries)
							{
								var path = Path.Combine(zip.UnpackToPath, entry.FullName);
								if (string.IsNullOrEmpty(entry.Name))
								{
									Directory.CreateDirectory(path);
									continue;
								}

								Directory.CreateDirectory(Path.GetDirectoryName(path));
								entry.ExtractToFile(path, true);
							}
						}

						return null;
					case UpdateLogicCopyFile copy:
						Directory.CreateDirectory(copy.CopyToDirectory);
						File.Copy(packagePath, Path.Combine(copy.CopyToDirectory, string.IsNullOrEmpty(copy.TargetFileName) ? Path.GetFileName(packagePath) : copy.TargetFileName), true);
						return null;
					default:
						throw new NotSupportedException("No update logic for " + logic?.GetType().Name);
				}
			}
		}

		private static int RunProcess(string fileName, string arguments, IUpdaterLog log)
		{
			log.Info("Running {0} {1}", fileName, arguments);
			using (var process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false }))
			{
				process.WaitForExit();
				return process.ExitCode;
			}
		}
	}
}
