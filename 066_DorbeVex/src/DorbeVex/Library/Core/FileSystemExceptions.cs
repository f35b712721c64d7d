/*
 * Defines the exceptions raised by the node tree, all derived from the abstract
 * FileSystemException so callers can catch the whole family at once. Two classes hide their
 * constructor and offer one static factory per situation, each building its own message text. The
 * rest take the nodes involved and format their paths or names into the message. Three of them are
 * internal and can't be caught by type outside this assembly.
 */
using System;

namespace DorbeVex.Library.Core
{
    public abstract class FileSystemException : Exception
    {
        protected FileSystemException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Only the static methods below can create it. Each returns the exception rather than throwing
    /// it, so callers write throw InvalidObjectNameException.EmptyName(...), as Directory and File
    /// do.
    /// </summary>
    public class InvalidObjectNameException : FileSystemException
    {
        private InvalidObjectNameException(string message) : base(message)
        {
        }

        public static InvalidObjectNameException InvalidCharacters(string type, string name)
        {
            const string template = "The name of the {0} may consist only of alphanumerical characters: '{1}'";
            return new InvalidObjectNameException(string.Format(template, type, name));
        }

        public static InvalidObjectNameException EmptyName(string type)
        {
            const string template = "The name of the {0} may not be an empty";
            return new InvalidObjectNameException(string.Format(template, type));
        }

        /// <summary>
        /// maxSize fills {1} and name fills {2}, so the limit appears before the name in the text.
        /// </summary>
        public static InvalidObjectNameException MaxNameSize(string type, string name, int maxSize)
        {
            const string template = "The length of the {0} name should be less than or equal to {1} characters: '{2}'";
            return new InvalidObjectNameException(string.Format(template, type, maxSize, name));
        }
    }

    public class NonEmptyNodeException : FileSystemException
    {
        /// <summary>
        /// The message is built from node.Path, so a null node fails before the exception exists.
        /// </summary>
        public NonEmptyNodeException(Node node) : base(string.Format("Can't delete '{0}' because it is not empty", node.Path))
        {
        }
    }

    internal class MoveDeniedException : FileSystemException
    {
        public MoveDeniedException(Node node, string reason) : base(string.Format("Can't move '{0}' because {1}", node.Path, reason))
        {
        }
    }

    internal class DeleteDeniedException : FileSystemException
    {
        public DeleteDeniedException(Node node, string reason) : base(string.Format("Can't delete '{0}' because {1}", node.Path, reason))
        {
        }
    }

    internal class DoubleLinkException : FileSystemException
    {
        public DoubleLinkException() : base("It is not allowed to create link to link")
        {
        }
    }

    /// <summary>
    /// The message puts the search predicate first and the node's path second.
    /// </summary>
    public class NodeFindException : FileSystemException
    {
        public NodeFindException(Node node, string predicate)
            : base(string.Format(
                "Can't find '{0}'. Object with name '{1}' doesn't have any parent objects.", predicate, node.Path
                ))
        {
        }
    }

    public class NameCollisionException : FileSystemException
    {
        public NameCollisionException(Node parent, Node added)
            : base(string.Format("There is already exists an object with name '{0}' in '{1}'", added.Name, parent.Path)
            )
        {
        }
    }

    /// <summary>
    /// Private constructor with one factory for each rejected move: onto itself, into its own
    /// subtree, or into the parent that already holds it.
    /// </summary>
    public class IllegalMoveException : FileSystemException
    {
        private IllegalMoveException(string message) : base(message)
        {
        }

        public static IllegalMoveException MoveItself(Node node)
        {
            var message = string.Format("Can't move '{0}' to itself", node.Path);
            return new IllegalMoveException(message);
        }

        public static IllegalMoveException MoveInside(Node node, Node destination)
        {
            var message = string.Format("Can't move '{0}' to '{1}'. Destination is a part of a source",
                                        node.Path, destination.Path);
            return new IllegalMoveException(message);
        }

        public static IllegalMoveException MoveNone(Node node, Node parent)
        {
            var message = string.Format("Can't move '{0}' to '{1}'. Source is already belongs to destination",
                                        node.Path, parent.Path);
            return new IllegalMoveException(message);
        }
    }

    public class InvalidTerminalNodeOperationException : FileSystemException
    {
        public InvalidTerminalNodeOperationException(string message) : base(message)
        {
        }
    }
}
