/*
 * Fills a drive's tree from disk. Scan checks and stores the settings, drive and filters, then
 * calls the subclass ScanImp. The default implementation walks directories depth-first with an
 * explicit stack. It adds each non-system file that matches at least one filter, adds and queues
 * each subdirectory that is neither excluded nor a system directory, and finally prunes
 * directories left without children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using CalnoNo.Domain;
using DorbeVex.Common;
using DorbeVex.Library.FileSystem.SmartScanner;

namespace CalnoNo
{
	public abstract class ScanMethod 
	{
		protected Drive drive;
		protected IEnumerable<MediaFilter> mediaFilters;
		protected ScanSettings settings;
		
		protected ScanMethod() {}
		
		protected abstract void ScanImp();
		
		public void Scan(ScanSettings settings, Drive drive, IEnumerable<MediaFilter> mediaFilters)
		{
			Guard.AgainstNull(settings, "settings");
			Guard.AgainstNull(drive, "drive");
			Guard.AgainstNull(mediaFilters, "mediaFilters");
			
			this.drive = drive;
			this.mediaFilters = mediaFilters;
			this.settings = settings;
			
			ScanImp();
		}
	}
	
	public class DefaultScanMethod : ScanMethod
	{
		protected override void ScanImp()
		{
			Stack<Node> stack = new Stack<Node>(20);
			stack.Push(drive.RootDirectory);
			
			while (stack.Count > 0)
			{
				Node node = stack.Pop();
			
				string path = node.Path;
				
				// GetFiles gets a path ending in a separator, so a bare drive name like C: is read
				// as that drive's root.
				if (!path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
					path += System.IO.Path.DirectorySeparatorChar;
				
				string[] files;
				
				try {
					files = System.IO.Directory.GetFiles(path);
				} catch (Exception ex) {
					System.SysLog.LogError(ex, "Unable to get files list from directory: {0}", path);
					// A directory that cannot be listed is skipped along with its whole subtree,
					// since its subdirectories are never pushed.
					continue;
				}
					
				foreach (string file in files)
				{
					FileAttributes fileAttributes;
					try {
						fileAttributes = System.IO.File.GetAttributes(file);
					} catch {
						continue;
					}
					
					if ((fileAttributes & FileAttributes.System) != 0) // system file
						continue;

					var child = drive.NewFile(System.IO.Path.GetFileName(file));
							
					foreach (var filter in mediaFilters)
					{
						if (filter.IsMatch(child))
						{
							node.Add(child);
							break;
						}
					}
				}
										
				string[] directories;
				
				try {
					directories = System.IO.Directory.GetDirectories(path);
				} catch {
					continue;
				}
				
				foreach (string subpath in directories)
				{
					if (settings.IsExcluded(subpath)) //exclusion
						continue;
					
					FileAttributes dirAttributes;
					try {
						dirAttributes = System.IO.File.GetAttributes(subpath);
					} catch {
						continue;
					}
					
					if ((dirAttributes & FileAttributes.System) != 0) // system dir
						continue;
					
					Node child = drive.NewDirectory(System.IO.Path.GetFileName(subpath));
					
					node.Add(child);
					stack.Push(child);
				}
			}
			
			// Directories are added before their contents are known, so this pass removes those
			// that ended up empty. The visitor sees children before their parent, so a parent
			// emptied by this pass is removed too.
			drive.RootDirectory.Visit(new EmptyDirsRemoverVisitor());
		}
	}
}
