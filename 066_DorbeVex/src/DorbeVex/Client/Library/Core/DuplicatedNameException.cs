/*
 * Exception with a message only; FilesetItem.New throws it for duplicate child names.
 */
using System;

namespace DorbeVex.Client.Library.Core
{
    class DuplicatedNameException : Exception
    {
        public DuplicatedNameException(string message) : base(message)
        { }
    }
}
