using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NodeType = VALSAFEN.Client.Core.Engines.Backup.NodeType;

namespace DorbeVex.Client.Library.UI.Tools
{
	/// <summary>
	/// The image lists the backup and recovery trees and lists share: one image a kind of node
	/// (folder closed or open, drive, share...) and one a file extension, each added on first use
	/// from the shell icons (Icons) and its index kept.
	/// </summary>
	public sealed class ImagesProvider
	{
		private static readonly ImagesProvider instance = new ImagesProvider();

		private readonly Dictionary<string, int> indexes = new Dictionary<string, int>();
		private readonly object sync = new object();

		private ImagesProvider()
		{
			ImagesSmall = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
			ImagesLarge = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(32, 32) };
		}

		public static ImagesProvider Instance
		{
			get { return instance; }
		}

		public ImageList ImagesSmall { get; private set; }

		public ImageList ImagesLarge { get; private set; }

		public int GetFolderImageIndex(bool open)
		{
			return GetIndex(open ? "folder:open" : "folder:closed",
				() => Icons.IconFromFolder(null, open ? Icons.FolderType.Open : Icons.FolderType.Closed, Icons.SystemIconSize.Small));
		}

		public int GetImageIndexSmall(string extension)
		{
			string ext = (extension ?? string.Empty).TrimStart('.').ToLowerInvariant();
			return GetIndex("ext:" + ext, () => Icons.IconFromExtensionShell(ext, Icons.SystemIconSize.Small));
		}

		public int GetImageIndex(NodeType nodeType, string path = null, bool open = false)
		{
			switch (nodeType)
			{
				case NodeType.File:
					return GetImageIndexSmall(System.IO.Path.GetExtension(path ?? string.Empty));
				case NodeType.FolderLocal:
				case NodeType.FolderNetwork:
				case NodeType.FolderNetworkAdd:
					return GetFolderImageIndex(open);
				default:
					return GetIndex("node:" + nodeType, () => Icons.IconFromFolder(path, Icons.FolderType.Closed, Icons.SystemIconSize.Small));
			}
		}

		private int GetIndex(string key, System.Func<Icon> icon)
		{
			lock (sync)
			{
				int index;
				if (!indexes.TryGetValue(key, out index))
				{
					Icon small = icon();
					ImagesSmall.Images.Add(key, small);
					ImagesLarge.Images.Add(key, small);
					index = ImagesSmall.Images.Count - 1;
					indexes[key] = index;
				}
				return index;
			}
		}
	}
}
