/*
 * Defines the file-tree exception family, in which every type derives from the abstract
 * FileSystemException. Each builds its whole message at construction from a node's Path or Name,
 * or from its arguments. InvalidObjectNameException and IllegalMoveException have private
 * constructors and are created only through their static factory methods, one per failure case.
 */
using System;

namespace CalnoNo.Domain
{
	public abstract class FileSystemException : Exception
	{
		protected FileSystemException(string message) : base(message) { }
	}
	
	public class InvalidObjectNameException : FileSystemException
	{
		/// <summary>
		/// Private, so callers must pick a factory such as EmptyName, which supplies the message;
		/// the type argument is the noun placed in it, e.g. EmptyName("Directory").
		/// </summary>
		private InvalidObjectNameException(string message) : base(message) { }
		
		public static InvalidObjectNameException InvalidCharacters(string type, string name) {
			string message = "The name of the {0} may consist only of alphanumerical characters: '{1}'";
			return new InvalidObjectNameException(string.Format(message, type, name));
		}
		
		public static InvalidObjectNameException EmptyName(string type) {
			string message = "The name of the {0} may not be an empty";
			return new InvalidObjectNameException(string.Format(message, type));
		}
		
		public static InvalidObjectNameException MaxNameSize(string type, string name, int maxSize) {
			// Arguments are passed as type, maxSize, name to match placeholders {0}, {1}, {2}, so
			// the name appears last in the message.
			string message = "The length of the {0} name should be less than or equal to {1} characters: '{2}'";
			return new InvalidObjectNameException(string.Format(message, type, maxSize, name));
		}
	}
	
	public class NonEmptyNodeException : FileSystemException
	{
		public NonEmptyNodeException(Node node) : base(string.Format("Can't delete '{0}' because it is not empty", node.Path)) { }
	}
	
	internal class MoveDeniedException : FileSystemException
	{
		public MoveDeniedException(Node node, string reason) : base(string.Format("Can't move '{0}' because {1}", node.Path, reason)) { }
	}
	
	internal class DeleteDeniedException : FileSystemException
	{
		public DeleteDeniedException(Node node, string reason) : base(string.Format("Can't delete '{0}' because {1}", node.Path, reason)) { }
	}
	
	internal class DoubleLinkException : FileSystemException
	{
		public DoubleLinkException() : base("It is not allowed to create link to link") { }
	}
	
	public class NameCollisionException : FileSystemException
	{
		/// <summary>
		/// Reads parent.Path, so the parent argument must not be null when this is built.
		/// </summary>
		public NameCollisionException(Node parent, Node added) : base(string.Format("There is already exists an object with name '{0}' in '{1}'", added.Name, parent.Path)) { }
	}
	
	public class IllegalMoveException : FileSystemException
	{
		private IllegalMoveException(string message) : base(message) {}

		/// <summary>
		/// The three factories match the checks Node.Move makes in order: the destination is the
		/// node itself, the destination is already its parent, or the destination lies under the
		/// node.
		/// </summary>
		public static IllegalMoveException MoveItself(Node node) {
			string message = string.Format("Can't move '{0}' to itself", node.Path);
			return new IllegalMoveException(message);
		}
		
		public static IllegalMoveException MoveInside(Node node, Node destination) {
			string message = string.Format("Can't move '{0}' to '{1}'. Destination is a part of a source", node.Path, destination.Path);
			return new IllegalMoveException(message);
		}
		
		public static IllegalMoveException MoveNone(Node node, Node parent) {
			string message = string.Format("Can't move '{0}' to '{1}'. Source is already belongs to destination", node.Path, parent.Path);
			return new IllegalMoveException(message);
		}		
	}
}
