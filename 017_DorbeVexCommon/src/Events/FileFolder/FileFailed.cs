/*
 * Failed-file event whose payload holds path, size, modification date and error text. Only Error
 * can still be set publicly after construction.
 */
using DorbeVex.Common.EventBus;
using System;

namespace DorbeVex.Common.Events.FileFolder {
	public class FileFailed : Event<FileFailedArgs> { }

	public class FileFailedArgs
	{
		public FileFailedArgs(string path, long size, DateTime modifyDate, string error)
		{
			Path = path;
			Size = size;
			Error = error;
			ModifyDate = modifyDate;
		}

		public string Path { get; private set; }
		public long Size { get; private set; }
		public string Error { get; set; }
		public DateTime ModifyDate { get; private set; }
	}
}
