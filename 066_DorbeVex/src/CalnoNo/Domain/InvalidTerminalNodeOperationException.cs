/*
 * Thrown by TerminalNode when asked to add or remove a child.
 */
namespace CalnoNo.Domain
{
	public class InvalidTerminalNodeOperationException : FileSystemException
	{
		public InvalidTerminalNodeOperationException(string message) : base(message) {}
	}
}
