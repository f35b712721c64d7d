/*
 * Produces a lazy sequence of files to process: first the listed single files, then every file
 * found by walking the listed folders. A filter decides what to keep, and a listener is told of
 * failures and skips. Filter and listener start as do-nothing objects, and setting either to null
 * restores that default. Also defines an exception that carries a FileEntryHash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.Engine.Filters;
using VALSAFEN.Client.Core.Engine.FS;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.DB;

namespace VALSAFEN.Client.Core.Engine
{
	public class FileEnumerator : IFileEnumerator
	{
		private readonly IFileSystem fileSystem;
		private IFileFilter filter = new NullFilter();
		private IFileEventListener eventListener = new NullEventListener();

		public FileEnumerator(IFileSystem fileSystem)
		{
			if (fileSystem == null)
			{
				throw new System.ArgumentNullException("fileSystem");
			}
			this.fileSystem = fileSystem;
		}
		public IFileEventListener EventListener
		{
			set
			{
				this.eventListener = ((value != null) ? value : new NullEventListener());
			}
			get
			{
				return this.eventListener;
			}
		}
		public IFileFilter Filter
		{
			set
			{
				this.filter = ((value != null) ? value : new NullFilter());
			}
			get
			{
				return this.filter;
			}
		}
		/// <summary>
		/// Null arrays are skipped. A listed file that GetFileEntry can't read is reported as
		/// failed and skipped; one that the filter rejects is reported as skipped.
		/// </summary>
		public System.Collections.Generic.IEnumerable<FileEntry> Enumerate(string[] folders, string[] files)
		{
			if (files != null)
			{
				string[] array = files;
				foreach (string path in array)
				{
					FileEntry fileInfo;
					try
					{
						fileInfo = this.fileSystem.GetFileEntry(path);
					}
					catch (System.Exception exception)
					{
						this.eventListener.OnFailed(path, exception);
						continue;
					}
					if (this.filter.SatisfiedWith(fileInfo))
					{
						yield return fileInfo;
					}
					else
					{
						this.eventListener.OnSkipped(fileInfo.Path);
					}
				}
			}
			if (folders != null)
			{
				// An explicit stack replaces recursion. Folders that pass the filter are pushed
				// and later popped last-in first-out, so if a root lists subfolder A and then B,
				// B's files come before A's. A rejected folder is reported as skipped and never
				// entered.
				System.Collections.Generic.Stack<string> pathToProcess = new System.Collections.Generic.Stack<string>(20);
				string[] array = folders;
				string[] array2 = array;
				foreach (string path2 in array2)
				{
					pathToProcess.Push(path2);
					while (pathToProcess.Count > 0)
					{
						string path = pathToProcess.Pop();
						// Passing the same listener sends folder read errors to the same place as
						// file errors.
						IEnumerable<FileEntry> entries = this.fileSystem.EnumerateFiles(path, "*", System.IO.SearchOption.TopDirectoryOnly, eventListener);
						foreach (FileEntry info in entries)
						{
							if (this.filter.SatisfiedWith(info))
							{
								if (info.IsFolder)
								{
									pathToProcess.Push(info.Path);
								}
								else
								{
									// An entry that passes the filter but is neither a folder nor
									// a file is dropped without any event.
									if (info.IsFile)
									{
										yield return info;
									}
								}
							}
							else
							{
								this.eventListener.OnSkipped(info.Path);
							}
						}
					}
				}
			}
			yield break;
		}
	}

	/// <summary>
	/// Carries the FileEntryHash it was raised for; the public constructor rejects null.
	/// </summary>
	[System.Serializable]
	public class DublicateNotProtectedException : VALSAFENException
	{
		private readonly FileEntryHash dublicate;

		public DublicateNotProtectedException(FileEntryHash notProtectedDublicate)
		{
			if (notProtectedDublicate == null)
			{
				throw new System.ArgumentNullException("notProtectedDublicate");
			}

			this.dublicate = notProtectedDublicate;
		}

		public FileEntryHash Dublicate
		{
			get { return this.dublicate; }
		}

		protected DublicateNotProtectedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
