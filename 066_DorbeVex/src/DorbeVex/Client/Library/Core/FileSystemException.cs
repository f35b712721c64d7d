using System;

namespace DorbeVex.Client.Library.Core
{
	/// <summary>
	/// Base for file tree errors. Derived types supply only a message.
	/// </summary>
	public abstract class FileSystemException : Exception
	{
		protected FileSystemException(string message)
			: base(message)
		{
		}
	}
}
