/*
 * Event data for a file error: the path, the exception raised and a flag a handler can set to mark
 * the error as handled.
 */
using System;

namespace DorbeVex.Client.Library.Core
{
	public class FileErrorArgs : EventArgs
	{
		string _path;
		Exception _exception;
		bool _errorHandled;

		public FileErrorArgs() { }

		public string Path { get { return _path; } set { _path = value; } }
		public Exception Exception { get { return _exception; } set { _exception = value; } }
		public bool ErrorHandled { get { return _errorHandled; } set { _errorHandled = value; } }
	}

}
