/*
 * Turns a backed-up file's path into the local path it is recovered to, and makes sure the folder
 * for it exists. TryCreateFinalFilePath replaces illegal characters, appends the suffix, asks
 * TryGetRecoveryFileLongPath for the target, creates the directory and reports renames through the
 * batch processor. The target depends on the recovery context: the original location, a directory
 * chosen by the undefined-path resolver, or the recovery directory with a full, precise or
 * name-only sub path. The resolver's last answer is kept in a locked field that every call on this
 * instance shares, so a save-to-all or skip-all answer applies to the files that follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Recovery;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Engines.Recovery.UndefinedOriginalPathRecords;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.Client.Library.Core.Backup;
using Operations.Logger;
using Path = Alphaleonis.Win32.Filesystem.Path;
using Resources = DorbeVex.Common.Resources;

namespace DorbeVex.Client.Library.Core.Recovery
{
	public class RecoveryFileNameResolver : Logged
	{
		private readonly IRecoveryBatchProcessor recoveryProcessor;
		private readonly IUndefinedOriginalPathResolver undefinedOriginalPathResolver;
		protected const string SubstChar = "_";
		/// <summary>
		/// A path under any of these may be restored in place, even when it also lies under a
		/// system folder such as the user profile.
		/// </summary>
		private static readonly string[] UserLocationFolders = new[]
			{
				Environment.SpecialFolder.Desktop,
				Environment.SpecialFolder.DesktopDirectory,
				Environment.SpecialFolder.MyMusic,
				Environment.SpecialFolder.MyVideos,
				Environment.SpecialFolder.Personal,
				Environment.SpecialFolder.MyDocuments,
				Environment.SpecialFolder.CommonMusic,
				Environment.SpecialFolder.CommonPictures,
				Environment.SpecialFolder.CommonVideos,
				Environment.SpecialFolder.CommonDocuments,
				Environment.SpecialFolder.CommonDesktopDirectory,
				Environment.SpecialFolder.MyPictures
			}
			.Select(Environment.GetFolderPath)
			.ToArray();

		/// <summary>
		/// Paths under these are not written in place unless they are also under a user folder. The
		/// ProgramFiles path with "(x86)" removed and its trailing space trimmed is added, e.g.
		/// "C:\Program Files (x86)" becomes "C:\Program Files"; when there is no "(x86)", Union
		/// drops the duplicate.
		/// </summary>
		private static readonly string[] SystemFolders = new[]
			{
				Environment.SpecialFolder.UserProfile,
				Environment.SpecialFolder.Windows,
				Environment.SpecialFolder.CommonApplicationData,
				Environment.SpecialFolder.ProgramFilesX86
			}
			.Select(Environment.GetFolderPath)
			.Union(new[] { Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Replace("(x86)", string.Empty).TrimEnd() })
			.ToArray();

		/// <summary>
		/// Starts as None, so the first file without a usable original path asks the resolver; it
		/// is written only while lastOriginalPathActionLock is held.
		/// </summary>
		private UndefinedOriginalPathActionBase lastOriginalPathAction = UndefinedOriginalPathActions.None;
		private readonly object lastOriginalPathActionLock = new object();
		private static readonly Regex NotAllowedCharsRegex = CreateRegexForNotAllowedChars();

		public RecoveryFileNameResolver(IRecoveryBatchProcessor recoveryProcessor,
			IUndefinedOriginalPathResolver undefinedOriginalPathResolver)
		{
			this.recoveryProcessor = Guard.AgainstNull(recoveryProcessor, nameof(recoveryProcessor));
			this.undefinedOriginalPathResolver = Guard.AgainstNull(undefinedOriginalPathResolver, nameof(undefinedOriginalPathResolver));
		}

		public IRecoveryBatchProcessor RecoveryProcessor
		{
			get { return recoveryProcessor; }
		}

		public IRecoveryContext Context
		{
			get { return this.RecoveryProcessor.RecoverySession.RecoveryContext; }
		}

		public UndefinedOriginalPathActionBase LastOriginalPathAction
		{
			get { return lastOriginalPathAction; }
		}

		private void SetLastOriginalPathAction(UndefinedOriginalPathActionBase value)
		{
			lastOriginalPathAction = value;
		}

		/// <summary>
		/// Builds a character class of every invalid file-name character except both slashes, so
		/// separators survive and a whole path can be cleaned in one pass.
		/// </summary>
		private static Regex CreateRegexForNotAllowedChars()
		{
			var invalidChars = Path.GetInvalidFileNameChars().Except(new[] { '\\', '/' });
			var regexBuilder = new StringBuilder();
			regexBuilder.Append('[');

			foreach (var invalidChar in invalidChars)
			{
				regexBuilder.Append(invalidChar);
			}

			regexBuilder.Append(']');

			return new Regex(regexBuilder.ToString(), RegexOptions.Compiled);
		}

		/// <summary>
		/// Replaces each match with SubstChar and sets replaced when any match was found. For
		/// "X:\..." the scan starts at index 3, so the drive colon, itself invalid in file names,
		/// is kept: "C:\a?b" gives "C:\a_b" with replaced true. A bare drive that
		/// PathUtils.IsDriveWithColon accepts is returned unchanged.
		/// </summary>
		public static string ReplaceNotAllowedChars(string fileName, out bool replaced)
		{
			bool flag = false;

			int startAt = 0;

			if (fileName.Length > 3 && fileName.Substring(1, 2) == ":\\")
			{
				startAt = 3;
			}
			else if (PathUtils.IsDriveWithColon(fileName.TrimEnd(Path.DirectorySeparatorChar)))
			{
				replaced = false;
				return fileName;
			}

			var path = NotAllowedCharsRegex.Replace(fileName, c =>
			{
				flag = true;
				return SubstChar;
			}, int.MaxValue, startAt);
			replaced = flag;
			return path;
		}

		/// <summary>
		/// Puts suffix between the name and the extension: "dir\report.txt" with "_1" gives
		/// "dir\report_1.txt". When fullName ends with PathUtils.RootPath, the whole string is used
		/// as the name instead.
		/// </summary>
		protected static string AddSuffixToFilename(string fullName, string suffix)
		{
			string name = (fullName.EndsWith(PathUtils.RootPath) ? fullName : Path.GetFileNameWithoutExtension(fullName)) + suffix;
			string directory = Path.GetDirectoryName(fullName);
			string extension = Path.GetExtension(fullName);
			return Path.Combine(new[] { directory, name + extension });
		}

		/// <summary>
		/// Returns false, with filePath empty, only when TryGetRecoveryFileLongPath chose no
		/// target; otherwise the target directory exists on return.
		/// </summary>
		public bool TryCreateFinalFilePath(string originalFileName, string systemName, string suffix, out string filePath)
		{
			filePath = string.Empty;

			string finalFilePath;
			var fileName = ReplaceNotAllowedChars(originalFileName, out var replaced);

			// The wrapped resolver removes the suffix again, so any prompt shows the path as it
			// was backed up.
			bool success = TryGetRecoveryFileLongPath(systemName, AddSuffixToFilename(fileName, suffix),
				new DecoratedRecoveryFileNameResolver(undefinedOriginalPathResolver, suffix), out finalFilePath);
			if (!success) return false;

			filePath = finalFilePath;

			CreateFinalDirectory(finalFilePath);

			// Only a renamed path that collides with an existing file gets a unique name, so two
			// names that clean to the same string do not land on one file; the callback accepts
			// the first candidate that does not exist.
			if (replaced && File.Exists(finalFilePath))
			{
				try
				{
					UniqueFileNameCalculator.SetUniqueName(finalFilePath, s =>
					{
						if (!File.Exists(s))
						{
							finalFilePath = s;
							return true;
						}

						return false;
					});

					fileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileName(finalFilePath));
				}
				catch (ArgumentException ex)
				{
					Log.Warn(ex);
				}
			}

			//notify user that some file was renamed
			if (replaced)
			{
				var message = string.Format(Resources.RecoveryProcessor_RecoverFile_Path__0__contained_illegal_characters_and_was_changed_to__1_, originalFileName, fileName);
				Log.Info(message);
				this.RecoveryProcessor.OnWarning(message, systemName, originalFileName);
			}

			return true;
		}

		/// <summary>
		/// Loops until the directory exists. DirectoryNotFound and FileNotFound failures are
		/// retried, and the eleventh such failure is rethrown; any other exception leaves the loop
		/// at once.
		/// </summary>
		protected void CreateFinalDirectory(string finalFilePath)
		{
			string finalDir = Path.GetDirectoryName(finalFilePath);
			int count = 0;
			const int maxCount = 10;

			while (!Directory.Exists(finalDir))
			{
				try
				{
					Log.Debug("Directory.CreateDirectory {0}", finalDir);
					Directory.CreateDirectory(finalDir);
				}
				catch (System.IO.DirectoryNotFoundException)
				{
					if (++count > maxCount)
					{
						throw;
					}

					Log.Debug("Parent directory did not exist yet {0}", finalDir);
				}
				catch (System.IO.FileNotFoundException)
				{
					if (++count > maxCount)
					{
						throw;
					}

					Log.Debug("Parent directory did not exist yet {0}", finalDir);
				}
			}
		}

		/// <summary>
		/// Plain prefix test; a null or empty name matches nothing.
		/// </summary>
		private static bool StartsWithAny(string fileName, IEnumerable<string> substrings)
		{
			return !string.IsNullOrEmpty(fileName) && substrings.Any(fileName.StartsWith);
		}

		/// <summary>
		/// Returns false only when recovering to the original location, the original path can't be
		/// used and the resolver's action is not a save action. The resolver parameter, not the
		/// field, is the one consulted. A path that PathUtils.IsValidPath rejects goes through
		/// GetLegalPath with '_'.
		/// </summary>
		public bool TryGetRecoveryFileLongPath(string system, string fileName, IUndefinedOriginalPathResolver undefinedOriginalPathResolver, out string path)
		{
			path = string.Empty;
			string fullName;
			bool success = true;
			string relativePath = fileName.Trim(Path.DirectorySeparatorChar);
			var recoveryDirectory = Path.GetLongPath(Context.RecoveryDirectory);

			if (Context.RecoveringToOriginalLocation)
			{
				// The original path is reused only for a local path that IsSafeToUseOriginalPath
				// allows.
				if (PathUtils.IsLocal(fileName) && IsSafeToUseOriginalPath(fileName))
				{
					fullName = fileName; //Use original path
				}
				else
				{
					// The lock serialises asking the resolver and reading the shared action. A
					// save-to-all or skip-all answer is sticky: no later file asks again, and each
					// one follows that answer.
					lock (lastOriginalPathActionLock)
					{
						//if last resolved action is save to specified directory
						//save all files by this configuration without storing last resolved action
						if (!(LastOriginalPathAction is UndefinedOriginalPathActionSaveToAll)
							&& LastOriginalPathAction != UndefinedOriginalPathActions.SkipAll)
						{
							var undefinedOriginalPathActionBase = undefinedOriginalPathResolver.ResolveFileAction(relativePath);
							SetLastOriginalPathAction(undefinedOriginalPathActionBase);
						}

						if (LastOriginalPathAction is IUndefinedOriginalPathActionSave saveAction)
						{
							recoveryDirectory = Path.GetLongPath(saveAction.RecoveryPath);
							// Also updates the shared context, so readers of
							// Context.RecoveryDirectory see the chosen directory.
							Context.SetRecoveryDirectory(saveAction.RecoveryPath);

							// OriginalPathInclude keeps the folder tree under the chosen directory
							// with the drive colon removed; otherwise only the file name is kept.
							var pathToUse = saveAction.OriginalPathInclude ? relativePath.Replace(PathUtils.DriveWithColon, string.Empty) : Path.GetFileName(relativePath);

							fullName = Path.Combine(recoveryDirectory, pathToUse);
						}
						else
						{
							fullName = string.Empty;
							success = false;
						}
					}
				}
			}
			else
			{
				if (Context.IncludePath)
				{
					// A null precise sub path falls back to the relative path with the drive colon
					// removed.
					var preciseSubPath = GetPreciseSubPath(system, relativePath);
					fullName = Path.Combine(recoveryDirectory, preciseSubPath ?? relativePath.Replace(PathUtils.DriveWithColon, string.Empty));
				}
				else
				{
					fullName = Path.Combine(recoveryDirectory, Path.GetFileName(relativePath));
				}
			}

			if (success)
			{
				path = PathUtils.IsValidPath(fullName)
					? fullName
					: PathUtils.GetLegalPath(fullName, '_');
			}

			return success;
		}

		/// <summary>
		/// Looks up system\file in each root system, and the first root that finds it decides the
		/// result. The path is made relative to that root's recovery root with volume separators
		/// removed. It is prefixed by the recovery root's name when that differs from the root, and
		/// by the root's name when the context holds more than one system. Returns null when
		/// nothing matches or the recovery root is null.
		/// </summary>
		private string GetPreciseSubPath(string virtualSystemName, string fileName)
		{
			IReadOnlyList<DataUnit> systems = Context.Systems;
			bool isMultiply = Context.Systems.Count > 1;
			var s = string.Format("{0}{1}{2}", virtualSystemName, Alphaleonis.Win32.Filesystem.Path.DirectorySeparatorChar, fileName);

			string result = null;

			foreach (var rootSystem in systems)
			{
				var file = rootSystem.FindRelativelyToMe(s);
				if (file == null)
				{
					continue;
				}

				var recoveryRoot = Context.RecoveryRoots[rootSystem];
				if (recoveryRoot == null)
				{
					break;
				}
				var relativePath = file.PathRelative(recoveryRoot).Replace(Alphaleonis.Win32.Filesystem.Path.VolumeSeparatorChar.ToString(), string.Empty);
				result = recoveryRoot != rootSystem
					? Alphaleonis.Win32.Filesystem.Path.Combine(recoveryRoot.Name.Replace(Alphaleonis.Win32.Filesystem.Path.VolumeSeparatorChar.ToString(), string.Empty), relativePath)
					: relativePath;

				if (!isMultiply)
					break;

				result = Alphaleonis.Win32.Filesystem.Path.Combine(rootSystem.Name, result);

				break;
			}

			return result;
		}

		/// <summary>
		/// User folders win over system folders: a Desktop path under the user profile is allowed,
		/// another path under the profile or the Windows folder is not, and a path under neither is
		/// allowed.
		/// </summary>
		private static bool IsSafeToUseOriginalPath(string path)
		{
			return StartsWithAny(path, UserLocationFolders) || !StartsWithAny(path, SystemFolders);
		}

		/// <summary>
		/// Asks the caller's resolver with the suffix removed; Replace removes every occurrence of
		/// the suffix in the path, not only the appended one.
		/// </summary>
		private sealed class DecoratedRecoveryFileNameResolver : IUndefinedOriginalPathResolver
		{
			private readonly IUndefinedOriginalPathResolver innerResolver;
			private readonly string suffix;

			public DecoratedRecoveryFileNameResolver(IUndefinedOriginalPathResolver innerResolver, string suffix)
			{
				this.innerResolver = innerResolver;
				this.suffix = suffix;
			}

			public UndefinedOriginalPathActionBase ResolveFileAction(string path)
			{
				return innerResolver.ResolveFileAction(string.IsNullOrEmpty(suffix) ? path : path.Replace(suffix, string.Empty));
			}
		}
	}
}
