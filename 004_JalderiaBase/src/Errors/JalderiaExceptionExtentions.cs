using System.Collections.Generic;

namespace Jalderia.Base.Errors
{
	/// <summary>
	/// Extentions methods for exceptions
	/// </summary>
	public static class JalderiaExceptionExtentions
	{
		/// <summary>
		/// Return all exceptions in the inner exceptions chain as a flat sequence
		/// </summary>
		/// <typeparam name="TException">The type of exceptions to return.</typeparam>
		/// <param name="exception">The exception to examinate</param>
		/// <returns>IEnumerable </returns>
		public static IEnumerable<TException> Flatten<TException>(this System.Exception exception)
			 where TException : System.Exception
		{
			// Walks from the given exception down through its inner exceptions. Each one of the
			// requested type is yielded, outer first.
			var ex = exception;
			do
			{
				// A null exception argument throws once enumeration starts, because the loop runs
				// at least once.
				var jalderiaEx = ex as TException;
				if (jalderiaEx != null)
					yield return jalderiaEx;
				ex = ex.InnerException;
			} while (ex != null);
		}

		/// <summary>
		/// Convert any exception to JALDERIA exception
		/// </summary>
		/// <param name="ex">The exception to convert.</param>
		/// <returns>JalderiaException based on input</returns>
		public static JalderiaException ToJalderiaException(this System.Exception ex)
		{
			// A JalderiaException is returned unchanged, and null stays null. Any other exception is
			// wrapped.
			if (ex != null && !(ex is JalderiaException))
				return new JalderiaException(ex);
			return (JalderiaException)ex;
		}
	}
}
