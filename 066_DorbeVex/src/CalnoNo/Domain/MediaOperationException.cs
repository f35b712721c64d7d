/*
 * Builds messages for failed operations on a Media, using its Name and, for DoesntMatch, its
 * Filter. The static helpers cover a node already present, a missing path, a filter mismatch and a
 * path that is not rooted.
 */
namespace CalnoNo.Domain
{
	public class MediaOperationException : FileSystemException
	{
		public MediaOperationException(string message) : base(message) {}
		
		public static MediaOperationException AlreadyExists(Media media, Node node) {
			string message = string.Format("'{0}' already present in {1}", node.Path, media.Name);
			return new MediaOperationException(message);
		}
		
		public static MediaOperationException DoesntExists(Media media, string path) {
			string message = string.Format("'{0}' doesn't exists in '{1}'", path, media.Name);
			return new MediaOperationException(message);
		}

		public static MediaOperationException DoesntMatch(Media media, string path) {
			string message = string.Format("'{0}' doesn't match '{1}' filter: {2}", path, media.Name, media.Filter);
			return new MediaOperationException(message);
		}
		
		/// <summary>
		/// Unlike the other helpers, this one takes no Media, only the offending path.
		/// </summary>
		public static MediaOperationException PathIsNotRooted(string path)
		{
			return new MediaOperationException(string.Format("Path '{0}' should be rooted", path));
		}
	}
}
