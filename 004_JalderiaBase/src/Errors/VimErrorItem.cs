using System;
using System.Collections;
using System.Text;

namespace Jalderia.Base.Errors
{
	/// <summary>
	/// A VIM error item.
	/// </summary>
	[Serializable]
	public class VimErrorItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="VimErrorItem"/> class.
		/// </summary>
		/// <param name="subsystemId">A VIM subsystem identifier.</param>
		/// <param name="code">An error code within the scope of the VIM subsystem specified above.</param>
		/// <param name="file">Source file where an attempt to report the error occurred.</param>
		/// <param name="line">Line number within the source file where an attempt to report the error occurred.</param>
		/// <param name="description">Optional human readable error description.</param>
		/// <param name="parameter">Custom parameters to construct more detailed error report. For example, this can be an exception if the VIM subsystem catches unexpected exceptions.</param>
		/// <param name="rawParameter">Raw data associated with the error</param>
		public VimErrorItem(Guid subsystemId, uint code, string file, int line, string description, object parameter, byte[] rawParameter)
		{
			this.SubsystemId = subsystemId;
			this.Code = code;
			this.File = file;
			this.Line = line;
			this.Description = description;
			this.Parameter = parameter;
			this.RawParameter = rawParameter;
		}
		/// <summary>
		/// Gets a VIM subsystem identifier.
		/// </summary>
		public Guid SubsystemId { get; private set; }
		/// <summary>
		/// Gets an error code within the scope of the VIM subsystem specified above.
		/// </summary>
		public uint Code { get; private set; }
		/// <summary>
		/// Gets source file where an attempt to report the error occurred.
		/// </summary>
		public string File { get; private set; }
		/// <summary>
		/// Gets line number within the source file where an attempt to report the error occurred.
		/// </summary>
		public int Line { get; private set; }
		/// <summary>
		/// Gets optional human readable error description.
		/// </summary>
		public string Description { get; private set; }
		/// <summary>
		/// Gets custom parameters to construct more detailed error report. For example, this can be an exception if the VIM subsystem catches unexpected exceptions.
		/// </summary>
		public object Parameter { get; private set; }

		/// <summary>
		/// Only up to eight bytes are printed by ToString. Longer raw data is left out of the text.
		/// </summary>
		public byte[] RawParameter { get; private set; }

		/// <summary>
		/// Gets a string representation of the error item.
		/// </summary>
		/// <returns>A string representation of the error item.</returns>
		public override string ToString()
		{
			var sb = new StringBuilder();
			var subId = this.SubsystemId.ToString();
			// Appends a readable tag for known subsystems. An unknown GUID is printed without a
			// tag.
			if (this.SubsystemId == WellKnownErrorSubsystems.Common)
				subId += "[COMMON]";
			else
				if (this.SubsystemId == WellKnownErrorSubsystems.Ufsd)
					subId += "[UFSD]";
				else
					if (this.SubsystemId == WellKnownErrorSubsystems.Win32)
						subId += "[WIN32]";
					else
						if (this.SubsystemId == WellKnownErrorSubsystems.Linux)
							subId += "[LINUX]";
						else
							if (this.SubsystemId == WellKnownErrorSubsystems.Imagemgm)
								subId += "[IMAGEMGM]";
							else
								if (this.SubsystemId == WellKnownErrorSubsystems.Zlib)
									subId += "[ZLIB]";
								else
									if (this.SubsystemId == WellKnownErrorSubsystems.Vix)
										subId += "[VIX]";
									else
										if (this.SubsystemId == WellKnownErrorSubsystems.Jalderia)
											subId += "[JALDERIA]";
			// Without a source file, the location prints as "<unknown>", and the line number is
			// ignored.
			var unknownLocation = "<unknown>";
			if (this.File != null)
				unknownLocation = string.Format("{0}, {1}", this.File, this.Line);

			sb.AppendFormat("subsystem:      {0} ", subId)
			  .AppendFormat("code:           0x{0:X} ", this.Code)
			  .AppendFormat("source:         {0} ", unknownLocation);
			if (this.Description != null)
				sb.AppendFormat("description:    {0} ", this.Description);
			// For example, the bytes 1, 2, 171 print as "01-02-AB".
			if (this.RawParameter != null && this.RawParameter.Length <= 8)
				sb.AppendFormat("Raw data    {0} ", BitConverter.ToString(RawParameter));
			if (this.Parameter != null)
			{
				// An item that throws while being formatted ends the parameter output early, but
				// ToString still returns.
				try
				{
					// Checked before Exception, so a parameter of both kinds is listed item by
					// item.
					if (this.Parameter is IEnumerable)
					{
						var i = 0;
						// Items are numbered from 000 with three digits.
						foreach (var jalderiaParameter in (IEnumerable)this.Parameter)
							sb.AppendFormat("  parameter{0:000}: {1} ", i++, jalderiaParameter);
					}
					else
						if (this.Parameter is Exception)
							sb.AppendFormat("exception:      {0} ", this.Parameter.ToString().Replace("\r\n", " ").Replace("\n", " "));
						else
							sb.AppendLine("parameter:      unknown ");
				}
				catch (Exception)
				{ }


			}
			return sb.ToString();
		}
	}
}
