/*
 * Declares how a remote caller browses file system and network locations. IComputerEnvironment
 * hands out browser objects, and every browser call takes a path as an array of segments, which
 * SplitAddress and BuildAddress convert to and from one address string. INetworkLocationBrowser
 * adds SetCredential, so a network browser obtained with one credential can be given another.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Jalderia.Common;
using Jalderia.Common.Security;


namespace Jalderia.ObjectModel.ComputerEnvironment
{

	[RemotingShareInterface]
	public interface IComputerEnvironment
	{
		[AllowedRole(Permission.Read)] ILocationBrowser GetFileSystemBrowser();
		[AllowedRole(Permission.Read)] INetworkLocationBrowser GetNetworkBrowser( JalderiaCredential cred );
		[AllowedRole(Permission.Read)] string GetHostName(string hostNameOrAddress);
		[AllowedRole(Permission.Read)] void ValidateWindowsCredentials(string host, string userName, string password);
	}

	public interface ILocationBrowser
	{
		[AllowedRole(Permission.Read)] List<LocationItemInfo> EnumItems(string[] path);
		[AllowedRole(Permission.Read)] List<LocationItemInfo> EnumItems(string[] path, bool loadSystem);
		[AllowedRole(Permission.Read)] bool GetItem( string[] path, out LocationItemInfo folderInfo );
		[AllowedRole(Permission.Write)] void CreateItem(string[] path, out LocationItemInfo folderInfo);
		void RenameItem(string[] path, string newName);
		[AllowedRole(Permission.Read)] string BuildAddress( string[] path );
		[AllowedRole(Permission.Read)] List<LocationItemInfo> EnumItems(string[] path, string searchPattern);
		[AllowedRole(Permission.Read)] List<LocationItemInfo> EnumItems(string[] path, string searchPattern, SearchOption searchOption);
		void DeleteItem(string[] path, bool recursive);
		[AllowedRole(Permission.Read)] string[] SplitAddress( string path );
    }

	public interface INetworkLocationBrowser : ILocationBrowser
	{
		void SetCredential( JalderiaCredential cred );
	}

	[Serializable]
	public enum NetworkItemType
	{
		Root,
		Container,
		Server,
		Share,
		/// <summary>
		/// NetworkShare is an alias with the same value as Share, so the two compare equal and
		/// ToString on that value may return either name.
		/// </summary>
		NetworkShare = Share,
	}
}
