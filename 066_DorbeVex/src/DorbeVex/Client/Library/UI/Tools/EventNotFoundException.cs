using System;
using System.Resources;
using System.Runtime.Serialization;

namespace DorbeVex.Client.Library.UI.Tools
{
	/// <summary>
	/// The protected serialization constructor lets the exception cross serialization boundaries
	/// with its message intact.
	/// </summary>
	[Serializable]
	public class EventNotFoundException : Exception
	{
		protected EventNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public EventNotFoundException(string message) : base(message)
		{
		}
	}
}
