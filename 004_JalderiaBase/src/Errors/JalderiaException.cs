using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Jalderia.Base.Errors
{
	/// <summary>
	/// JALDERIA exception.
	/// </summary>
	[Serializable]
	public class JalderiaException : ApplicationException, ISerializable
	{
		// let's avoid circular dependency for now.
		private static MethodInfo errorMethodInfo = null;

		/// <summary>
		/// The error id, the string form of the parameters and the built message are fixed at
		/// construction.
		/// </summary>
		private readonly JalderiaErrorId errorId;
		private readonly string[] parameters;
		private readonly string message;

		/// <summary>
		/// Initializes a new instance of the <see cref="JalderiaException"/> class.
		/// </summary>
		/// <param name="errorId"><see cref="JalderiaErrorId"/> identifier.</param>
		/// <param name="parameters">Parameters to use to construct the actual error message based on the specified <see cref="JalderiaErrorId"/> identifier.</param>
		public JalderiaException(JalderiaErrorId errorId, params object[] parameters) :
			this(null, errorId, parameters)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="JalderiaException"/> class.
		/// </summary>
		/// <param name="message">Error message to report.</param>
		public JalderiaException(string message) :
			this(null, JalderiaErrorId.GeneralError, message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="JalderiaException"/> class.
		/// </summary>
		/// <param name="e">Exception which caused this exception.</param>
		public JalderiaException(Exception e) :
			this(e, JalderiaErrorId.GeneralError, e.Message)
		{
		}

		/// <summary>
		/// Copies the exception chain into plain Exception objects. The message and stack trace
		/// text survive even where the original exception type cannot be loaded when deserialized.
		/// </summary>
		private static Exception MakeInnerException(Exception e)
		{
			if (e == null)
				return null;

			// The first name is the .NET Framework field and the second the Mono field. When
			// neither exists, the whole exception text is kept as the message instead.
			var fi = typeof(Exception).GetField("_remoteStackTraceString", BindingFlags.NonPublic | BindingFlags.Instance);
			if (fi == null)
				fi = typeof(Exception).GetField("remote_stack_trace", BindingFlags.NonPublic | BindingFlags.Instance);

			Exception inner;
			if (fi != null)
			{
				// Recurses down the inner chain, so every level is converted the same way.
				inner = new Exception(e.Message, MakeInnerException(e.InnerException));
				// Puts the original stack trace into the remote stack trace field, so it shows up
				// in the new exception's trace output.
				fi.SetValue(inner, e.StackTrace);
			}
			else
				inner = new Exception(e.ToString());

			return inner;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="JalderiaException"/> class.
		/// </summary>
		/// <param name="e">Exception which caused this exception.</param>
		/// <param name="errorId"><see cref="JalderiaErrorId"/> identifier.</param>
		/// <param name="parameters">Parameters to use to construct the actual error message based on the specified <see cref="JalderiaErrorId"/> identifier.</param>
		public JalderiaException(Exception e, JalderiaErrorId errorId, params object[] parameters) :
			base(string.Empty, e != null ? (e is JalderiaException ? e : MakeInnerException(e)) : null)
		{
			// A JalderiaException passed as the cause is kept as it is; any other cause is converted by
			// MakeInnerException.
			this.errorId = errorId;
			// The parameters are stored as strings, so the exception serializes without the
			// original argument types. A null argument becomes "<null>".
			if (parameters != null)
			{
				this.parameters = new string[parameters.Length];
				for (int i = 0; i < parameters.Length; ++i)
					if (parameters[i] != null)
						this.parameters[i] = parameters[i].ToString();
					else
						this.parameters[i] = "<null>";
			}
			// The constructor never throws for an unknown id or a failed localization. It records
			// a fallback message that names the id and its number.
			try
			{
				this.message = JalderiaException.BuildLocalizedMessage(errorId, this.parameters);
			}
			catch (Exception exc)
			{
				this.message = String.Format("Unable to build error message for {0}(error_{1}): exception type = {2}, message = {3}", errorId, (int)errorId, exc.GetType().Name, exc.Message.Replace("\r\n", " ").Replace("\n", " "));
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="JalderiaException"/> class by deserializing it from <see cref="SerializationInfo"/>.
		/// </summary>
		protected JalderiaException(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{
			// Each field is read on its own and failures are swallowed, so a partial stream still
			// deserializes.
			try
			{
				this.errorId = (JalderiaErrorId)info.GetValue("errorId", typeof(int));
			}
			catch
			{
			}
			try
			{
				this.parameters = (string[])info.GetValue("parameters", typeof(string[]));
			}
			catch
			{
			}
			bool messageRead = false;
			// Rebuilding in the current culture is tried first. The stored message is used only if
			// that fails.
			try
			{
				this.message = JalderiaException.BuildLocalizedMessage(this.errorId, this.parameters);
				messageRead = true;
			}
			catch
			{
			}
			if (!messageRead)
			{
				try
				{
					this.message = info.GetString("message");
				}
				catch (Exception)
				{ }
			}
			// Final fallback, so Message is never null after deserialization.
			if (this.message == null)
				this.message = base.Message;
		}

		/// <summary>
		/// Gets <see cref="JalderiaErrorId"/> identifier.
		/// </summary>
		public JalderiaErrorId ErrorId { get { return this.errorId; } }

		/// <summary>
		/// Gets the error message.
		/// </summary>
		public override string Message { get { return this.message; } }

		/// <summary>
		/// Stores the id as an int, together with the string parameters.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("errorId", (int)this.errorId);
			info.AddValue("parameters", this.parameters);
			var message = this.message;
			try
			{
				// Rebuilds the message at write time. If that fails, the message from construction
				// is stored.
				message = JalderiaException.BuildLocalizedMessage(this.errorId, this.parameters);
			}
			catch
			{
			}
			info.AddValue("message", message);
		}

		#region -------------- omnipresent dependancies from Jalderia.Errors - avoid circular assembly dependencies -------------

		/// <summary>
		/// The method is looked up once and kept in a static field. Two threads racing here only
		/// look it up twice.
		/// </summary>
		public static string BuildLocalizedMessage(JalderiaErrorId errorId, params string[] parameters)
		{
			object[] arg_ParamErrorId = new object[] { (int)errorId };
			if (errorMethodInfo == null)
			{
				var errorAssembly = Assembly.Load("Jalderia.Common.Errors");
				var errorClassType = errorAssembly.GetType("Jalderia.Common.JalderiaErrors", true);
				errorMethodInfo = errorClassType.GetMethod("GetLocalizedErrorString", BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod);
			}
			// Throws if the errors assembly, type or method is missing. Callers in this class
			// catch that.
			var result = (string)errorMethodInfo.Invoke(null, arg_ParamErrorId);
			if (parameters == null)
				return result;
			else
				return string.Format(result, parameters);
		}

		#endregion
	}
}
