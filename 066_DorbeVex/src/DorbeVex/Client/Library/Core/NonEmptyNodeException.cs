/*
 * Reports a refused delete of a node that still has children, naming its path.
 */
using DorbeVex.Library.Core;


namespace DorbeVex.Client.Library.Core
{
	public class NonEmptyNodeException : FileSystemException
	{
        public NonEmptyNodeException(Node node)
            : base(string.Format("Can't delete '{0}' because it is not empty", node.Path))
        {
        }
	}
}
