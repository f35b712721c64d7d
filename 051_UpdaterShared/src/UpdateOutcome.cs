using VALSAFEN.Client.Core.Settings;

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Updater.Shared
{
	/// <summary>
	/// The one thing a client run did to a machine's agent, written where the service running the client can reach
	/// it.
	/// </summary>
	public class UpdateOutcome : IDisposable
	{
		private const string UpdaterFolderName = "Updater";
		private const string OutcomesFolderName = "Outcomes";
		/// <summary>
		/// A search pattern passed to Directory.GetFiles, not an extension on its own.
		/// </summary>
		private const string OutcomeFileExtension = "*.xml";

		/// <summary>
		/// Held while this outcome is being handled, so that no other reader claims the same file.
		/// </summary>
		private FileStream _claim;

		public string ProductName { get; set; }

		public string AccountName { get; set; }

		/// <summary>The version the run was asked to reach, as text, so that the file does not depend on <see cref="Version"/>'s shape.</summary>
		public string TargetVersion { get; set; }

		/// <summary>Whether the attempt finished; <c>false</c> means it was cut short.</summary>
		public bool Succeeded { get; set; }

		/// <summary>Whether <see cref="ExitCode"/> carries a value — only a process that actually ran produces one.</summary>
		public bool HasExitCode { get; set; }

		/// <summary>The installer's exit code, meaningful only when <see cref="HasExitCode"/> is <c>true</c>.</summary>
		public int ExitCode { get; set; }

		public string Summary { get; set; }

		public DateTime CompletedUtc { get; set; }

		/// <summary>Where this outcome was found, so that it can be removed once it has been submitted.</summary>
		[XmlIgnore]
		public string FilePath { get; set; }

		/// <param name="root">
		/// The directory the folder is built under — normally a captured <see cref="ApplicationSettings.CommonApplicationDataFolder"/>.
		/// Accepted so that the layout can be exercised against a root that is not the test machine's.
		/// </param>
		public static string FolderIn(string root)
		{
			return Path.Combine(root, UpdaterFolderName, OutcomesFolderName);
		}

		/// <summary>
		/// The outcomes folder under the current user's temporary folder, used when the shared folder cannot be
		/// written.
		/// </summary>
		public static string LegacyFolder
		{
			get { return FolderIn(Path.GetTempPath()); }
		}

		/// <summary>
		/// Whether an outcome should be recorded at all: only a verdict that leads to an attempt is worth recording.
		/// </summary>
		public static bool IsWorthRecording(UpdateVerdict verdict)
		{
			return verdict != null && verdict.Kind == UpdateVerdict.Kinds.Eligible;
		}

		/// <summary>
		/// Writes this outcome into <paramref name="folder"/>, falling back to the legacy folder when that is not
		/// possible.
		/// </summary>
		public void Write(string folder)
		{
			// A null or empty folder goes straight to the legacy folder.
			var target = string.IsNullOrEmpty(folder) ? LegacyFolder : folder;
			try
			{
				WriteTo(target);
			}
			catch (Exception)
			{
				// When the legacy folder was the one that failed there is nowhere further to fall
				// back, so the original error is rethrown.
				if (string.Equals(target, LegacyFolder, StringComparison.OrdinalIgnoreCase))
					throw;

				// A failure here propagates; the first exception is dropped.
				WriteTo(LegacyFolder);
			}
		}

		/// <summary>
		/// Claims and reads the outcomes waiting in <paramref name="folders"/>.
		/// </summary>
		/// <remarks>
		/// Every folder is read and a corrupt file never hides a sound one beside it. Each readable file is held by
		/// this process from the moment it is returned: the caller disposes the result once the outcome has been
		/// handled, and the file is removed by <see cref="Delete"/>.
		///
		/// A file another process holds is skipped rather than waited for, and is not removed.
		/// </remarks>
		public static IReadOnlyCollection<UpdateOutcome> ClaimPending(IReadOnlyCollection<string> folders)
		{
			var result = new List<UpdateOutcome>();
			if (folders == null)
				return result;

			foreach (var folder in folders)
			{
				// Missing folders are skipped, so listing the user's temporary folder costs
				// nothing when it was never written.
				if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
					continue;

				foreach (var file in TryList(folder))
					ClaimOne(file, result);
			}

			return result;
		}

		/// <summary>
		/// Removes the outcome and releases its claim.
		/// </summary>
		public void Delete()
		{
			// Deleted while the claim is still held, so no other reader can open the file between
			// the delete and the release.
			TryDelete(FilePath);
			Release();
		}

		public void Dispose()
		{
			Release();
		}

		private void WriteTo(string outcomesFolder)
		{
			// Creating a folder that already exists does nothing, so every write may call this.
			Directory.CreateDirectory(outcomesFolder);

			// Written under a name that is not *.xml and renamed once complete, so a concurrent read never takes a half-written file.
			var temporaryName = Guid.NewGuid().ToString("N");
			var temporaryPath = Path.Combine(outcomesFolder, temporaryName);
			var finalPath = Path.Combine(outcomesFolder, temporaryName + ".xml");

			using (var file = File.Create(temporaryPath))
			{
				var serializer = new XmlSerializer(typeof(UpdateOutcome));
				serializer.Serialize(file, this);
			}

			File.Move(temporaryPath, finalPath);
			// Set only after the rename, so the path always names a complete file.
			FilePath = finalPath;
		}

		private static void ClaimOne(string filePath, ICollection<UpdateOutcome> result)
		{
			var claim = TryClaim(filePath);
			if (claim == null)
				return;

			// On success the open stream moves into the outcome, and from then on the outcome owns
			// it and disposes it.
			var outcome = TryRead(claim, filePath);
			if (outcome != null)
			{
				result.Add(outcome);
				return;
			}

			// An unreadable file keeps no claim and is removed, so that it is not read again.
			claim.Dispose();
			TryDelete(filePath);
		}

		private static IEnumerable<string> TryList(string folder)
		{
			try
			{
				// An unlistable folder yields nothing instead of stopping the scan of the
				// remaining folders.
				return Directory.GetFiles(folder, OutcomeFileExtension);
			}
			catch (Exception)
			{
				return new string[0];
			}
		}

		/// <summary>
		/// <see cref="FileShare.Delete"/> lets the file be removed while the claim is still held, and keeps any other
		/// reader from opening it.
		/// </summary>
		private static FileStream TryClaim(string filePath)
		{
			try
			{
				// FileShare.Delete alone lets no other handle read or write the file, so a second
				// reader's open fails and the file is skipped.
				return new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Delete);
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static UpdateOutcome TryRead(FileStream claim, string filePath)
		{
			try
			{
				var serializer = new XmlSerializer(typeof(UpdateOutcome));
				var outcome = (UpdateOutcome)serializer.Deserialize(claim);
				outcome.FilePath = filePath;
				outcome._claim = claim;
				return outcome;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static void TryDelete(string filePath)
		{
			try
			{
				if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
					File.Delete(filePath);
			}
			catch (Exception)
			{
			}
		}

		private void Release()
		{
			// Safe to call repeatedly: a second Release finds no claim.
			_claim?.Dispose();
			_claim = null;
		}
	}
}
