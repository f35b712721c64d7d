#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

#endregion

namespace Jalderia.ObjectModel.VirtualFramework
{
	/// <summary>
	/// File, folder and command calls run through the guest operating system, so they only work
	/// while IsAvailable is true.
	/// </summary>
	public interface IHypervisorTools
	{
		/// <summary>
		/// Returns the installed version as a string in whatever form the implementation reports
		/// it.
		/// </summary>
		String GetHypervisorToolsVersion();
		bool IsAvailable { get; }

		/// <summary>
		/// Updates hypervisor tools.
		///	Installs it if isn't installed or fixes it if its installation or settings is broken, also runs its services.
		///	May set Os reboot flag on a guest.
		/// Please note:
		/// Fist of all must check if the required resources exists (e.g., I20 files on Linux and Isos on Windows). If not we
		/// have to throw the specific message (but still derived from VirtualFrameworkException).
		/// </summary>
		/// <returns>Returns <b>true</b> if machine OS reboot is required after propagation, otherwise returns <b>false</b></returns>
		bool UpdateHypervisorTools();

		/// <summary>
		/// List of files in folder according to the search pattern
		/// </summary>
		/// <param name="path">Folder path</param>
		/// <param name="searchPattern">search pattern (like "*.dat")</param>
		/// <returns>decorated list of file names</returns>
		IEnumerable<String> EnumFiles( String path, String searchPattern );

		/// <summary>
		/// Enumerates subfolders in the specified path. Only one level is enumerated
		/// </summary>
		/// <param name="path">Path to search in</param>
		/// <returns>List of subfolders</returns>
		IEnumerable<String> EnumFolders( String path );

		/// <summary>
		/// Lists the volumes seen by the guest operating system.
		/// </summary>
		IEnumerable<String> EnumVolumes();

		/// <summary>
		/// Checks if file exists on the guest system
		/// </summary>
		/// <param name="path">File name</param>
		/// <returns>True if file exists; otherwise false</returns>
		bool ExistFile( String path );

		/// <summary>
		/// Checks if folder exists on the guest system
		/// </summary>
		/// <param name="path">Folder name</param>
		/// <returns>True if folder exists; otherwise false</returns>
		bool ExistFolder( String path );

		/// <summary>
		/// Creates folder on the guest system which will contain the specified file
		/// </summary>
		/// <param name="path">Folder path</param>
		void CreateFolder( String path );

		/// <summary>
		/// Removes remote folder from tools
		/// </summary>
		/// <param name="path">Remote folder path</param>
		/// <returns>True on success; otherwise - false</returns>
		bool DeleteFolder( String path );
		
		/// <summary>
		/// Removes remote file from tools
		/// </summary>
		/// <param name="path">Remote file path</param>
		/// <returns>True on success; otherwise - false</returns>
		bool DeleteFile( String path );

		/// <summary>
		/// Uses the guest operating system to write a file into the location specified by the <paramref name="pathname"/>.
		/// If a target folder doesn't exist, this will raise an exception.
		/// </summary>
		/// <param name="stream">Stream to read from</param>
		/// <param name="pathname">Remote file pathname</param>
		void UploadFile( Stream stream, String pathname );

		/// <summary>
		/// Uses the guest operating system to read a file located at the specified <paramref name="pathname"/> and write it to the specified <paramref name="stream"/>.
		/// If a such file doesn't exist, this will raise an exception.
		/// </summary>
		/// <param name="pathname">A full pathname on guest system (source file).</param>
		void DownloadFile( String pathname, Stream stream );

		/// <summary>
		/// Uses the guest operating system to execute the specified <paramref name="command"/>
		/// </summary>
		/// <param name="command">A command that includes a program and any arguments.</param>
		/// <param name="outputStream">Stream where output of program will be written.</param>
		/// <returns>Exit code</returns>
		int ExecuteCommand( String command, out Stream outputStream );

		/// <summary>
		/// Uses the guest operating system to execute the specified <paramref name="command"/>
		/// </summary>
		/// <param name="command">A command that includes a program and any arguments.</param>
		/// <param name="timeout">Timeout of command execution.</param>
		/// <param name="outputStream">Stream where output of program will be written.</param>
		/// <returns>Exit code</returns>
		int ExecuteCommand( String command, TimeSpan timeout, out Stream outputStream );
	}
}
