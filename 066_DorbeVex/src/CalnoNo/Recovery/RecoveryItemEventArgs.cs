/*
 * Holds the data for an event about one recovery item: its key, file name, version, size and
 * destination folder, plus its position in the batch as a processed count out of a total. All
 * values are set once in the constructor and are read-only afterwards. The error subclass adds an
 * error type and a message. The progress form reads only FileName, and Message for errors, when it
 * fills its report.
 */
using System;

namespace CalnoNo.Recovery
{
	public class RecoveryItemEventArgs : EventArgs
	{
		private string _key;
		private string _fileName;
		private int _version;
		private long _size;
		private string _designationFolder;
		/// <summary>
		/// The processed count and the total are stored exactly as given, with no range check
		/// against each other.
		/// </summary>
		private int _itemProcessed;
		private int _itemTotal;

		public RecoveryItemEventArgs(string key, string fileName, int version, long size, string designationFolder, int itemProcessed, int itemTotal)
		{
			_key = key;
			_fileName = fileName;
			_version = version;
			_size = size;
			_designationFolder = designationFolder;
			_itemProcessed = itemProcessed;
			_itemTotal = itemTotal;
		}

		public string FileName
		{
			get { return _fileName; }
		}

		public string DesignationFolder
		{
			get { return _designationFolder; }
		}

		public int ItemProcessed
		{
			get { return _itemProcessed; }
		}

		public int ItemTotal
		{
			get { return _itemTotal; }
		}

		public string Key
		{
			get { return _key; }
		}

		public int Version
		{
			get { return _version; }
		}

		public long Size
		{
			get { return _size; }
		}
	}

	/// <summary>
	/// Derives from the item arguments so error handlers receive the same item details as success
	/// handlers, plus the reason for the failure.
	/// </summary>
	public class RecoveryErrorEventArgs : RecoveryItemEventArgs
	{
		private RecoveryErrorType _errorType;
		private string _message;
		
		public RecoveryErrorEventArgs(string key, string fileName, int version, long size, string designationFolder
			, int itemProcessed, int itemTotal, RecoveryErrorType errorType, string message)
			: base(key, fileName, version, size, designationFolder, itemProcessed, itemTotal)
		{
			_errorType = errorType;
			_message = message;
		}

		public RecoveryErrorType ErrorType
		{
			get { return _errorType; }
		}

		public string Message
		{
			get { return _message; }
		}
	}
}
