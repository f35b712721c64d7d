/*
 * Collects included directories, included files, exclusion paths and network shares in lists, then
 * builds an online backup settings contract from them. Callers fill it through the single or batch
 * add methods and call Create. Entries stay across Create calls until Clear empties all four
 * lists, so the instance can be reused. Create removes exact duplicates from the three path lists,
 * sorts them case-insensitively, and wraps each path in its contract type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;

namespace VALSAFEN.SDK.Tools.Creators
{
	public class OnlineBackupSettingsContractCreator
	{
		private readonly List<string> _includedDirs = new List<string>();

		private readonly List<string> _includedFiles = new List<string>();

		private readonly List<string> _excludes = new List<string>();

		private readonly List<NetShareContract> _netShares = new List<NetShareContract>();


		public void Clear()
		{
			_includedFiles.Clear();
			_includedDirs.Clear();
			_excludes.Clear();
			_netShares.Clear();
		}

		public OnlineBackupSettingsContract Create()
		{
			// Distinct compares case-sensitively while the sort ignores case, so "C:\Data" and
			// "c:\data" both survive and end up next to each other.
			var includedDirs = _includedDirs.Distinct().OrderBy(item => item, StringComparer.InvariantCultureIgnoreCase)
				.Select
				(
					item => new FilesetDirContract
					{
						DirectoryPath = item
					}
				).ToArray();

			var includedFiles = _includedFiles.Distinct().OrderBy(item => item, StringComparer.InvariantCultureIgnoreCase)
				.Select
				(
					item => new FilesetFileContract
					{
						FilePath = item
					}
				).ToArray();

			var excludes = _excludes.Distinct().OrderBy(item => item, StringComparer.InvariantCultureIgnoreCase).Select
			(
				item => new FilesetExcludeItemContract
				{
					ExcludePath = item
				}
			).ToArray();

			// Network shares keep insertion order and duplicates, and ToArray copies them, so
			// later AddNetworkShare calls leave this result unchanged.
			return new OnlineBackupSettingsContract
			{
				ProtectFileset = new FilesetContract
				{
					IncludedDirs = includedDirs,
					IncludedFiles = includedFiles,
					Excludes = excludes
				},
				NetShares = _netShares.ToArray()
			};
		}

		public void AddFile(string filePath)
		{
			_includedFiles.Add(filePath);
		}

		public void AddDir(string dirPath)
		{
			_includedDirs.Add(dirPath);
		}

		public void Exclude(string exclusionPath)
		{
			_excludes.Add(exclusionPath);
		}

		public void AddNetworkShare(string remoteName, string userLogin, string userPassword)
		{
			var networkShare = new NetShareContract
			{
				RemoteName = remoteName,
				Credentials = new CredentialsContract
				{
					Login = userLogin,
					Password = userPassword
				}
			};

			_netShares.Add(networkShare);
		}

		public void AddDirs(IReadOnlyCollection<string> dirPaths)
		{
			foreach (var dirPath in dirPaths)
			{
				AddDir(dirPath);
			}
		}

		public void AddFiles(IReadOnlyCollection<string> files)
		{
			foreach (var file in files)
			{
				AddFile(file);
			}
		}

		public void Exclude(IReadOnlyCollection<string> exclusionPaths)
		{
			foreach (var exclusionPath in exclusionPaths)
			{
				Exclude(exclusionPath);
			}
		}
	}
}
