using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace Jalderia.Base.Errors
{
	/// <summary>
	/// VIM exception.
	/// </summary>
	[Serializable]
	public class VimException : JalderiaException
	{
		/// <summary>
		/// The code, the items and the detail text are fixed at construction, or read from the
		/// stream.
		/// </summary>
		private readonly uint ufsdCode;
		private readonly List<VimErrorItem> vimErrorItems;
		private readonly string vimMessage;

		/// <summary>
		/// Initializes a new instance of the <see cref="VimException"/> class.
		/// </summary>
		/// <param name="ufsdCode">VIM/UFSD/JUFSD violation code.</param>
		/// <param name="message">An optional error message.</param>
		public VimException(uint ufsdCode, string message) :
			this(ufsdCode, message, null, new VimExceptionBuilder(ufsdCode, message, null))
		{ }


		/// <summary>
		/// Initializes a new instance of the <see cref="VimException"/> class.
		/// </summary>
		/// <param name="ufsdCode">VIM/UFSD/JUFSD violation code.</param>
		/// <param name="message">An optional error message.</param>
		/// <param name="vimErrorItems">VIM error items.</param>
		public VimException(uint ufsdCode, string message, IEnumerable<VimErrorItem> vimErrorItems) :
			this(ufsdCode, message, vimErrorItems, new VimExceptionBuilder(ufsdCode, message, vimErrorItems))
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="VimException"/> class.
		/// </summary>
		/// <param name="e"><see cref="VimException"/> exception this exception wraps.</param>
		/// <param name="errorId"><see cref="JalderiaErrorId"/> identifier for this exception.</param>
		/// <param name="parameters">Parameters used to construct this exception's error message based on the specified identifier.</param>
		public VimException(VimException e, JalderiaErrorId errorId, params object[] parameters) :
			base(e, errorId, parameters)
		{
			// Throws when the wrapped exception is null, because its code is read directly.
			this.ufsdCode = e.UfsdCode;

			vimErrorItems = new List<VimErrorItem>();
			var sb = new StringBuilder();
			// Uses the newly built localized Message, not the wrapped exception's text.
			sb.AppendFormat("UFSD code: {0:X} '{1}'", this.ufsdCode, this.Message);
			if (e.VimErrorItems != null)
				foreach (var item in e.VimErrorItems)
				{
					sb.AppendLine();
					// One item that fails to format does not stop the others. A note is written in
					// its place, and the item is still kept.
					try
					{
						sb.AppendLine(item.ToString());
					}
					catch (Exception exc)
					{
						var tryMessage = String.Format("unable to build error item message: type = {0}, message = {1}", exc.GetType().Name, exc.Message.Replace("\r\n", " ").Replace("\n", " "));
						sb.AppendLine(tryMessage);
					}
					// Items are copied into a private list, so later changes to the wrapped
					// exception's items do not affect this one.
					vimErrorItems.Add(item);
				}
			vimMessage = sb.ToString();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VimException"/> class.
		/// </summary>
		/// <param name="ufsdCode">VIM/UFSD/JUFSD violation code.</param>
		/// <param name="message">An optional error message.</param>
		/// <param name="vimErrorItems">VIM error items.</param>
		/// <param name="builder">Builder providing the error identifier and parameters.</param>
		protected VimException(uint ufsdCode, string message, IEnumerable<VimErrorItem> vimErrorItems, VimExceptionBuilder builder) :
			base(builder.ErrorId, builder.Parameters)
		{
			// The builder supplies the error id and parameters for the base class. The raw code
			// and the message go only into the VIM detail text.
			this.ufsdCode = ufsdCode;

			this.vimErrorItems = new List<VimErrorItem>();
			var sb = new StringBuilder();
			// A null message leaves out the quoted part.
			if (message == null)
				sb.AppendFormat("UFSD code: {0:X}", this.ufsdCode);
			else
				sb.AppendFormat("UFSD code: {0:X} '{1}'", this.ufsdCode, message);
			if (vimErrorItems != null)
				foreach (var item in vimErrorItems)
				{
					sb.AppendLine();
					try
					{
						sb.AppendLine(item.ToString());
					}
					catch (Exception exc)
					{
						var tryMessage = String.Format("unable to build error item message: type = {0}, message = {1}", exc.GetType().Name, exc.Message.Replace("\r\n", " ").Replace("\n", " "));
						sb.AppendLine(tryMessage);
					}
					this.vimErrorItems.Add(item);
				}
			// Every item appears in the detail text in the order given, each item on its own line.
			vimMessage = sb.ToString();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VimException"/> class by deserializing it from <see cref="SerializationInfo"/>.
		/// </summary>
		protected VimException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Missing fields are swallowed. The items and detail text may then be null.
			try
			{
				this.ufsdCode = (uint)info.GetValue("ufsdCode", typeof(uint));
			}
			catch
			{
			}
			try
			{
				this.vimErrorItems = (List<VimErrorItem>)info.GetValue("vimErrorItems", typeof(List<VimErrorItem>));
			}
			catch
			{
			}
			try
			{
				this.vimMessage = info.GetString("vimMessage");
			}
			catch
			{
			}
		}

		/// <summary>
		/// Gets VIM/UFSD/JUFSD violation code.
		/// </summary>
		public uint UfsdCode { get { return this.ufsdCode; } }
		/// <summary>
		/// Gets VIM error items
		/// </summary>
		public IEnumerable<VimErrorItem> VimErrorItems { get { return vimErrorItems; } }

		/// <summary>
		/// Key names must match those read in the deserialization constructor.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("ufsdCode", this.ufsdCode);
			info.AddValue("vimErrorItems", this.vimErrorItems);
			info.AddValue("vimMessage", this.vimMessage);
		}

		/// <summary>
		/// Adds the VIM detail text after the standard exception text.
		/// </summary>
		public override string ToString()
		{
			var errorDesc = new StringBuilder();
			errorDesc.Append(base.ToString());
			errorDesc.AppendLine();
			errorDesc.Append(this.vimMessage);
			return errorDesc.ToString();
		}
	}
}
