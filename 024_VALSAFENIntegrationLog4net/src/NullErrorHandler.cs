/*
 * Implements log4net's error handler with three empty methods, so every error reported to it is
 * discarded without output.
 */
namespace VALSAFEN.Integration.Log4net
{
	using System;
	using log4net.Core;

	/// <summary>
	/// Summary description for NullErrorHandler.
	/// </summary>
	public class NullErrorHandler : IErrorHandler
	{
		#region IErrorHandler Members

		public void Error(string message, Exception e, ErrorCode errorCode)
		{
		}

		public void Error(string message, Exception e)
		{
		}

		public void Error(string message)
		{
		}

		#endregion
	}
}
