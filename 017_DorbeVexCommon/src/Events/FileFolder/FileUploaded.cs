/*
 * Uploaded-file event whose payload holds path, size, modification date and an Uploaded long, each
 * fixed at construction and read-only afterwards.
 */
using DorbeVex.Common.EventBus;
using System;

namespace DorbeVex.Common.Events.FileFolder {
	public class FileUploaded : Event<FileUploadedArgs> { }

	public class FileUploadedArgs
	{
		public FileUploadedArgs(string path, long size, DateTime modifyDate, long uploaded)
		{
			Path = path;
			Size = size;
			Uploaded = uploaded;
			ModifyDate = modifyDate;
		}

		public string Path { get; private set; }
		public long Size { get; private set; }
		public long Uploaded { get; private set; }
		public DateTime ModifyDate { get; private set; }
	}
}
