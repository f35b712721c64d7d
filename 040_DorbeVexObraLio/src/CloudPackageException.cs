/*
 * Adds no members; it passes a message and an optional inner exception to VALSAFENException.
 */
using System;

namespace DorbeVex.ObraLio
{
	public class CloudPackageException : VALSAFEN.Client.Core.Exceptions.VALSAFENException
	{
		public CloudPackageException(string message) : base(message) {}

		public CloudPackageException(string message, Exception inner) : base(message, inner) {}
	}
}
