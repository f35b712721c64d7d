/*
 * Exception type holding only a message, with a serialization constructor so instances can be
 * rebuilt from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching;

[Serializable]
public class DeltaGenerationException : Exception
{
    public DeltaGenerationException(string message) : base(message)
    {
    }
    /// <summary>
    /// Restores state from serialized data; the base Exception constructor reads back the message.
    /// </summary>
    protected DeltaGenerationException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
