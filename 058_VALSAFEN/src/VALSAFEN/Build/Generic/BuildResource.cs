/*
 * Hands branded caption and message text to callers through IBuildResource, with each property
 * reading its string from the Resource class on every get, so the class keeps no state of its own.
 */
using DorbeVex.Client.Library.Core;

namespace VALSAFEN.Build.Generic
{
	public class BuildResource : IBuildResource
	{
		public BuildResource()
		{ }

		public string GoToWebPortalButtonText
		{
			get { return Resource.GoToWebPortalButton; }
		}

		public string ExpiredAccountLastParagraph
		{
			get { return Resource.ExpiredAccountLastParagraph; }
		}


		/// <summary>
		/// The local and online backup captions, the image stream caption and the two restore
		/// captions each come from their own Resource entry.
		/// </summary>
		public string LocalBackupMenuCaption
		{
			get { return Resource.BackupTypes_FileFolderLocal_Menu; }
		}

		public string OnlineBackupMenuCaption
		{
			get { return Resource.BackupTypes_FileFolderOnline_Menu; }
		}

		public string ImageStreamMenuCaption
		{
			get { return Resource.BackupTypes_ImageStream_Menu; }
		}

		public string LocalRestoreMenuCaption
		{
			get { return Resource.BackupTypes_LocalRestore_Menu; }
		}

		public string OnlineRestoreMenuCaption
		{
			get { return Resource.BackupTypes_OnlineRestore_Menu; }
		}
	}
}
