using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Microsoft.Win32;
using Operations;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Tools;
using DorbeVex.ObraLio.Contracts;
using DriveType = System.IO.DriveType;
using Path = Alphaleonis.Win32.Filesystem.Path;

#if !__MonoCS__
using Integration.PInvoke.FileSystemProvider;

#endif

namespace VALSAFEN.Client.Core.Engines.Backup.FileSystem
{
	public class FileSystemProviderFactory : IFileSystemProviderFactory
	{
		public IFileSystemProvider Create()
		{
			return new FileSystemProvider();
		}
	}
	public class FileSystemProvider : Component, IFileSystemProvider
	{
		#region Implementation of IFileSystemProvider

		public IEnumerable<string> GetSpecialFolders(bool useFilesetExclusions = true)
		{
			return FileSystemCache.Instance.GetSpecialFolders(useFilesetExclusions);
		}

		public IEnumerable<Drive> GetDrives(DriveType driveType, bool useFilesetExclusions = true)
		{
			return FileSystemCache.Instance.GetDrives(driveType, useFilesetExclusions);
		}

		public IEnumerable<string> GetFoldersSwallowExceptions(string path, bool useFilesetExclusions = true)
		{
			return FileSystemCache.Instance.GetDirs(path, useFilesetExclusions);
		}

		public IEnumerable<SmallFileInfo> GetFilesSwallowExceptions(string path, bool useFilesetExclusions = true)
		{
			return new List<SmallFileInfo>(FileSystemCache.Instance.GetFiles(path, useFilesetExclusions));
		}

		public bool HasFolders(string path)
		{
			Drive drive = FileSystemCache.Instance.GetDrive(path);
			return drive is null || drive.HasFolders(path);
		}

		private IEnumerable<NetShare> GetMappedDrives(bool useFilesetExclusions = true)
		{
			IEnumerable<NetShare> drives = FileSystemCache.Instance.GetDrives(DriveType.Network, useFilesetExclusions)
				.Select(drive => new NetShare { LocalName = drive.Name, RemoteName = drive.RemoteName });

			IEnumerable<NetShare> regShares = GetSharesFromRegistry();

			return drives.Concat(regShares);
		}

		public static IEnumerable<NetShare> GetSharesFromRegistry()
		{
			var netShares = new List<NetShare>();

			try
			{
				string sid = new NTAccount(Environment.UserName).Translate(typeof(SecurityIdentifier)).ToString();
				var usersKeys = new[] { sid };

				foreach (string userKey in usersKeys)
				{
					string netKeyPath = userKey + "\\NETWORK";
					RegistryKey reg = Registry.Users.OpenSubKey(netKeyPath);
					if (reg != null)
						netShares.AddRange(
							reg.GetSubKeyNames()
								.Select(key => new
								{
									key,
									mappedDriveKeyName = userKey + "\\NETWORK\\" + key
								})
								.Select(t => new
								{
									t,
									mappedDriveKey = Registry.Users.OpenSubKey(t.mappedDriveKeyName)
								})
								.Where(t => t.mappedDriveKey != null)
								.Select(t => new
								{
									t,
									remoteName = (string)t.mappedDriveKey.GetValue("RemotePath", string.Empty)
								})
								.Where(t => !string.IsNullOrEmpty(t.remoteName))
								.Select(t => new NetShare
								{
									LocalName = t.t.t.key + ":\\",
									RemoteName = t.remoteName
								}));
				}
			}
			catch (Exception e)
			{
				SysLog.Error(e, "Failed to get netshares from the registry");
			}
			return netShares;
		}

		public IEnumerable<NetShare> GetSharesForAccount(string accountLogin, bool useFilesetExclusions = true)
		{
			var netShares = GetMappedDrives(useFilesetExclusions)
							.ToList().Concat(new NetworkConnectionRepository().Load(accountLogin, NetworkConnectionType.All)
							.Select(nc => new NetShare
							{
								RemoteName = nc.RemoteName,
								LocalName = nc.LocalName,
								Credo = new Credentials { Login = nc.Login, Password = nc.Password },
							}));

			return netShares.ToList();
		}

		public NodeType GetNodeType(string path)
		{
			return FileSystemCache.Instance.GetNodeType(path);
		}

		#endregion Implementation of IFileSystemProvider
	}
}
