/*
 * Two exceptions used by path lookup: one for operations that can't apply to the root, and one
 * that carries the missing path as its message.
 */
using System;

namespace DorbeVex.Library.Core
{
    class InvalidPathException : Exception
    {
        public InvalidPathException(string message) : base(message) {}

        public static InvalidPathException RootDirectory()
        {
            return new InvalidPathException("Can't proceed with root sync directory");
        }
    }

    class PathNotFoundException : Exception
    {
        public PathNotFoundException(string path) : base(path)
        {
        }
    }
}
