using System;
using VALSAFEN.Client.Core.Exceptions;

namespace DorbeVex.ObraLio.Exceptions
{
    /// <summary>
    /// Represents an error condition when protecting the cross platform backup file
    /// </summary>
    public class ProtectException : VALSAFENException
	{
		/// <summary>
		/// Keeps the underlying failure as InnerException so its original stack trace survives.
		/// </summary>
		public ProtectException(string message, Exception innerException) : base(message, innerException) {}
		public ProtectException(string message) : base(message) {}
	}
}
