/*
 * Turns a backed-up file name into the local path it will be restored to, and prepares that
 * location. TryCreateFinalFilePath replaces characters not allowed in file names, appends the
 * version suffix, asks TryGetRecoveryFileLongPath for a target and creates the target directory.
 * When a renamed file clashes with an existing one, it picks a unique name and reports the rename
 * as a warning. When restoring to the original location, paths outside permitted local folders go
 * to the undefined-path resolver. Its last answer is kept, so save-to-all and skip-all choices
 * apply to later files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using System.Text;
using System.Text.RegularExpressions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Engines.Recovery.UndefinedOriginalPathRecords;
using VALSAFEN.Client.Core.Engines.Tools;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	public class RecoveryFileNameResolver : Logged
	{
		public IRecoveryBatchProcessor RecoveryProcessor { get; }

		public IRecoveryContext Context => RecoveryProcessor.RecoverySession.RecoveryContext;

		public UndefinedOriginalPathActionBase LastOriginalPathAction { get; private set; } = UndefinedOriginalPathActions.None;

		private readonly object _recoveringToOriginalLocationLock = new object();

		private readonly IUndefinedOriginalPathResolver _undefinedOriginalPathResolver;

		/// <summary>
		/// In-place restore stays allowed under these folders even when they lie inside a forbidden
		/// folder such as the user profile.
		/// </summary>
		private readonly static string[] PermittedFolders =

				new[]
			{
				Environment.SpecialFolder.Desktop, Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolder.MyMusic, Environment.SpecialFolder.MyVideos,
				Environment.SpecialFolder.Personal, Environment.SpecialFolder.MyDocuments, Environment.SpecialFolder.CommonMusic, Environment.SpecialFolder.CommonPictures,
				Environment.SpecialFolder.CommonVideos, Environment.SpecialFolder.CommonDocuments, Environment.SpecialFolder.CommonDesktopDirectory,
				Environment.SpecialFolder.MyPictures
			}.Select(Environment.GetFolderPath).ToArray();

		/// <summary>
		/// In-place restore under these folders goes to the undefined-path resolver unless a
		/// permitted folder also matches. The Program Files entry has "(x86)" removed and is
		/// trimmed, so the 64-bit folder is also listed in a 32-bit process.
		/// </summary>
		private readonly static string[] ForbiddenFolders = new[]
			{
				Environment.SpecialFolder.UserProfile,
				Environment.SpecialFolder.Windows,
				Environment.SpecialFolder.CommonApplicationData,
				Environment.SpecialFolder.ProgramFilesX86
			}.Select(Environment.GetFolderPath)
			.Union(new[]
			{
				Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Replace("(x86)", "").TrimEnd()   // trim when x64 
			}).ToArray();

		private static readonly System.Text.RegularExpressions.Regex InvalidFileNameCharsRegex = GetInvalidPathRegex();

		protected const string SubstChar = "_";

		public RecoveryFileNameResolver(IRecoveryBatchProcessor recoveryProcessor, IUndefinedOriginalPathResolver undefinedOriginalPathResolver)
		{
			RecoveryProcessor = Guard.AgainstNull(recoveryProcessor, nameof(recoveryProcessor));
			_undefinedOriginalPathResolver = Guard.AgainstNull(undefinedOriginalPathResolver, nameof(undefinedOriginalPathResolver));
		}

		private static System.Text.RegularExpressions.Regex GetInvalidPathRegex()
		{
			// Backslash and slash are left out, so the pattern matches characters inside path
			// segments but never the separators.
			var invalidPathSymbols = Path.GetInvalidFileNameChars().Except(new[] {'\\', '/'});
			StringBuilder regexString = new StringBuilder();
			regexString.Append('[');
			foreach (var invalidPathSymbol in invalidPathSymbols)
			{
				regexString.Append(invalidPathSymbol);
			}
			regexString.Append(']');
			return new Regex(regexString.ToString(), RegexOptions.Compiled);
		}



		public static string ReplaceNotAllowedChars(string fileName, out bool replaced)
		{
			var wasReplaced = false;
			int minIndex = 0;
			// A name that starts with a drive like "X:\" is scanned from index 3, which keeps the
			// drive colon. A bare drive such as "X:" is returned unchanged.
			if (fileName.Length > 3 && fileName.Substring(1, 2) == @":\")
			{
				minIndex = 3;
			}
			else
			{
				if (PathUtils.IsDriveWithColon(fileName.TrimEnd(Path.DirectorySeparatorChar)))
				{
					replaced = false;
					return fileName;
				}
			}

			// Every match becomes SubstChar, and the flag records that at least one replacement
			// happened.
			var invalidChars2SpaceProceed = InvalidFileNameCharsRegex.Replace(fileName, m =>
			{
				wasReplaced = true;
				return SubstChar;
			}, int.MaxValue, minIndex);

			replaced = wasReplaced;
			return invalidChars2SpaceProceed;
		}
		protected static string AddSuffixToFilename(string fullName, string suffix)
		{
			// The suffix goes before the extension, so "a\b.txt" with "_v2" becomes "a\b_v2.txt".
			// A name ending in a dot keeps the whole name ahead of the suffix.
			var newFileName = (fullName.EndsWith(".") ? fullName : Path.GetFileNameWithoutExtension(fullName)) + suffix;
			var directoryName = Path.GetDirectoryName(fullName);
			var fileExtension = Path.GetExtension(fullName);

			return Path.Combine(directoryName, newFileName + fileExtension);
		}

		public bool TryCreateFinalFilePath(string originalFileName, string systemName, string suffix, out string filePath)
		{
			string finalFilePath;
			filePath = string.Empty;

			var fileName = ReplaceNotAllowedChars(originalFileName, out var replaced);

			// The decorator strips the suffix again, so the resolver is asked about the path
			// without it.
			var resolveFileActionDecorator = new DeleteSuffixDecorator(_undefinedOriginalPathResolver, suffix);

			if (!TryGetRecoveryFileLongPath(systemName, AddSuffixToFilename(fileName, suffix), resolveFileActionDecorator, out finalFilePath))
				return false;

			filePath = finalFilePath;

			CreateFinalDirectory(finalFilePath);

			// Only when characters were replaced is a clash with an existing file avoided. The
			// callback accepts the first candidate path that does not exist.
			if (replaced && File.Exists(finalFilePath))
			{
				try
				{
					UniqueFileNameCalculator.SetUniqueName(finalFilePath,
						newFilePath =>
						{ 
							if (!File.Exists(newFilePath))
							{
								finalFilePath = newFilePath;
								return true;
							}

							return false;
						});

					filePath = finalFilePath;

					// Keeps the reported name in step with the unique file name that was chosen.
					fileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileName(finalFilePath));
				}
				catch (ArgumentException ex)
				{
					// If no unique name is found, the failure is only logged and filePath keeps
					// the target found earlier.
					Log.Warn(ex);
				}
			}
			
			if (replaced)
			{
				var message = string.Format(Resources.RecoveryProcessor_RecoverFile_Path__0__contained_illegal_characters_and_was_changed_to__1_, originalFileName, fileName);
				Log.Info(message);
				RecoveryProcessor.OnWarning(message, systemName, originalFileName);
			}

			return true;
		}

		protected void CreateFinalDirectory(string finalFilePath)
		{
			string directory = Path.GetDirectoryName(finalFilePath);
			// Creation is retried while it throws not-found errors, and the eleventh such failure
			// is rethrown. Other exceptions pass straight through.
			var attempts = 0;
			var requiredAttempts = 10;

			while (!Directory.Exists(directory))
			{
				try
				{
					Log.Debug("Creating {0}", directory);
					Directory.CreateDirectory(directory);
				}
				catch (System.IO.DirectoryNotFoundException)
				{
					if (++attempts > requiredAttempts)
						throw;

					Log.Debug("Retrying directory creation {0}", directory);
				}
				catch (System.IO.FileNotFoundException)
				{
					if (++attempts > requiredAttempts)
						throw;

					Log.Debug("Retrying directory creation {0}", directory);
				}
			}
		}

		private static bool PathInFolderFrom(string path, IEnumerable<string> folders)
		{
			// This is a prefix test with string.StartsWith, so case must match.
			return !string.IsNullOrEmpty(path) && folders.Any(path.StartsWith);
		}

		public bool TryGetRecoveryFileLongPath(string system, string fileName, IUndefinedOriginalPathResolver undefinedOriginalPathResolver, out string path)
		{
			path = string.Empty;
			string localPathPart;
			var result = true;
			var trimmedFileName = fileName.Trim(Path.DirectorySeparatorChar);
			var recoveryRootLongPath = Path.GetLongPath(Context.RecoveryDirectory);

			if (Context.RecoveringToOriginalLocation)
			{
				// A local path inside a permitted folder is restored in place as it is.
				if (PathUtils.IsLocal(fileName) && IsPermittedPath(fileName))
				{
					localPathPart = fileName;
				}
				else
				{
					lock (_recoveringToOriginalLocationLock)
					{
						// A save-to-all or skip-all answer is reused for every later file; any
						// other answer is asked again per file. The lock stops parallel callers
						// from asking at once and from overwriting the shared answer.
						if (!(LastOriginalPathAction is UndefinedOriginalPathActionSaveToAll) && LastOriginalPathAction != UndefinedOriginalPathActions.SkipAll)
							LastOriginalPathAction = undefinedOriginalPathResolver.ResolveFileAction(trimmedFileName);

						if (LastOriginalPathAction is IUndefinedOriginalPathActionSave actionSave)
						{
							recoveryRootLongPath = Path.GetLongPath(actionSave.RecoveryPath);
							Context.SetRecoveryDirectory(actionSave.RecoveryPath);
							// With OriginalPathInclude, the original path minus colons is nested
							// under the chosen folder: "C:\docs\a.txt" under "D:\out" becomes
							// "D:\out\C\docs\a.txt". Otherwise only the file name is used.
							var fileRelativePath = actionSave.OriginalPathInclude ? trimmedFileName.Replace(":", "") : Path.GetFileName(trimmedFileName);
							localPathPart = Path.Combine(recoveryRootLongPath, fileRelativePath);
						}
						else
						{
							// Any other answer returns false with an empty path.
							localPathPart = string.Empty;
							result = false;
						}
					}
				}
			}
			else
			{
				if (Context.IncludePath)
				{
					var fileLongPath = GetFileLongPath(system, trimmedFileName);
					// The path relative to the system tree is preferred. Without one, the original
					// path minus colons is used.
					localPathPart = Path.Combine(recoveryRootLongPath, fileLongPath ?? trimmedFileName.Replace(":", ""));
				}
				else
				{
					localPathPart = Path.Combine(recoveryRootLongPath, Path.GetFileName(trimmedFileName));
				}
			}

			if (result)
				path = PathUtils.IsValidPath(localPathPart) ? localPathPart : PathUtils.GetLegalPath(localPathPart, '_');

			return result;
		}

		private string GetFileLongPath(string system, string trimmedFileName)
		{
			var systems = Context.Systems;
			// When several systems are restored, the result is prefixed with the system root's
			// name to keep them apart.
			var many = Context.Systems.Count > 1;

			string systemFilePath = system + Path.DirectorySeparatorChar + trimmedFileName;
			string currentFilePath = null;

			foreach (var sysRoot in systems)
			{
				// The first system root that can resolve "system\file" wins. A null recovery root
				// for it stops the search and returns null.
				var systemFile = sysRoot.FindRelativelyToMe(systemFilePath);
				if (systemFile != null)
				{
					var recoveryRoot = Context.RecoveryRoots[sysRoot];
					if (recoveryRoot == null)
						break;

					var filePath = systemFile.PathRelative(recoveryRoot).Replace(Path.VolumeSeparatorChar.ToString(), "");
					// When the recovery root differs from the system root, its name without volume
					// separators leads the path.
					currentFilePath = recoveryRoot != sysRoot
						? Path.Combine(recoveryRoot.Name.Replace(Path.VolumeSeparatorChar.ToString(), ""), filePath)
						: filePath;

					if (!many)
						break;

					currentFilePath = Path.Combine(sysRoot.Name, currentFilePath);

					break;
				}
			}

			return currentFilePath;
		}

		private static bool IsPermittedPath(string path)
		{
			// Permitted folders win over forbidden ones, and a path in neither list is allowed.
			return PathInFolderFrom(path, PermittedFolders) || !PathInFolderFrom(path, ForbiddenFolders);
		}

		private class DeleteSuffixDecorator : IUndefinedOriginalPathResolver
		{
			private readonly IUndefinedOriginalPathResolver _resolver;
			private readonly string _suffix;

			public DeleteSuffixDecorator(IUndefinedOriginalPathResolver resolver, string suffix)
			{
				_resolver = resolver;
				_suffix = suffix;
			}

			public UndefinedOriginalPathActionBase ResolveFileAction(string path)
			{
				// Every occurrence of the suffix is removed, not only the last one.
				return _resolver.ResolveFileAction(path.Replace(_suffix, ""));
			}
		}
	}
}
