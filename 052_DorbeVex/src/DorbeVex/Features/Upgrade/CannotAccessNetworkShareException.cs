namespace DorbeVex.Features.Upgrade;

#region using

using System;
using System.Runtime.Serialization;

#endregion

/// <summary>Исключение о невозможности доступа к сетевой папке.</summary>
[Serializable]
public class CannotAccessNetworkShareException : Exception
{
    /// <summary>
    /// Holds only a message; there is no inner exception.
    /// </summary>
    public CannotAccessNetworkShareException(string message)
        : base(message)
    {
    }

    /// <summary>
    ///     Initializes a new instance of the <see cref="CannotAccessNetworkShareException" /> class with
    ///     serialized data.
    /// </summary>
    /// <param name="info">
    ///     The <see cref="SerializationInfo" /> that holds the serialized object data about the exception
    ///     being thrown.
    /// </param>
    /// <param name="context">
    ///     The <see cref="StreamingContext" /> that contains contextual information about the source or
    ///     destination.
    /// </param>
    protected CannotAccessNetworkShareException(SerializationInfo info, StreamingContext context)
        : base(info,
            context)
    {
    }
}
