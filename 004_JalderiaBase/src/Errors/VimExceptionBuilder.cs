/*
 * Turns a violation code and optional error items into the error id and message parameters that
 * VimException hands to its base constructor. The constructor takes subsystem, code and
 * description from the first error item if there is one, otherwise from the code itself under the
 * UFSD subsystem. If that item carries an exception, the result is GeneralError with the
 * exception's message. Otherwise TranslateError maps subsystem and code to an id and a comment.
 * Both results are then exposed read-only through ErrorId and Parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Jalderia.Base.Errors
{
	/// <summary>
	/// VIM exception builder.
	/// </summary>
	[Serializable]
	public class VimExceptionBuilder
	{
		/// <summary>
		/// Set once by the constructor, either directly or as an out argument of TranslateError.
		/// </summary>
		private JalderiaErrorId errorId;
		/// <summary>
		/// Always a one-element array holding either the exception message or the comment built by
		/// TranslateError.
		/// </summary>
		private object[] parameters;

		/// <summary>
		/// Initializes a new instance of the <see cref="VimExceptionBuilder"/> class.
		/// </summary>
		/// <param name="ufsdCode">VIM/UFSD/JUFSD violation code.</param>
		/// <param name="message">An optional error message.</param>
		/// <param name="vimErrorItems">VIM error items.</param>
		public VimExceptionBuilder(uint ufsdCode, string message, IEnumerable<VimErrorItem> vimErrorItems)
		{
			// Defaults used when no item list is given or the list is empty; the violation code is
			// then translated under the UFSD subsystem.
			var subsystemId = WellKnownErrorSubsystems.Ufsd;
			uint code = ufsdCode;
			string description = string.Empty;
			Exception exception = null;
			if (vimErrorItems != null)
				foreach (var item in vimErrorItems)
				{
					// Only the first item counts, because the loop breaks after it. Later items
					// never affect the id or the parameters.
					subsystemId = item.SubsystemId;
					code = item.Code;
					description = item.Description;
					// The type test is already false for null, so a null parameter leaves
					// exception unset.
					if (item.Parameter != null && (item.Parameter is Exception))
						exception = (Exception)item.Parameter;
					break;
				}

			// An exception carried by the item takes precedence, and the item's subsystem and code
			// are then ignored.
			if (exception != null)
			{
				this.errorId = JalderiaErrorId.GeneralError;
				this.parameters = new object[] { exception.Message };
			}
			else
				TranslateError(subsystemId, code, description, out this.errorId, out this.parameters);
		}

		/// <summary>
		/// Gets <see cref="JalderiaErrorId"/> identifier for this exception.
		/// </summary>
		public JalderiaErrorId ErrorId { get { return this.errorId; } }

		/// <summary>
		/// Gets Parameters used to construct this exception's error message based on the specified identifier.
		/// </summary>
		public object[] Parameters { get { return this.parameters; } }

		/// <summary>
		/// Maps a subsystem and code to a JALDERIA id. Specific ids get an empty comment. Generic ids
		/// carry the hex code and description as their single parameter.
		/// </summary>
		static void TranslateError(Guid subsystemId, uint code, string description, out JalderiaErrorId errorId, out object[] parameters)
		{
			var errorCode = JalderiaErrorId.GeneralError;
			var comment = string.Empty;

			// A null description is replaced, so the formatted comment always has text after the
			// code.
			if (description == null)
				description = "<no description>";
			// The code is written as eight zero-padded hex digits. Example: code 0x1F with
			// description "x" gives "0x0000001F x".
			var ufsdComment = string.Format("0x{0:X8} {1}", code, description);

			// Common and UFSD share one code table. Listed codes get a specific id, and their
			// comment stays an empty string.
			if (subsystemId == WellKnownErrorSubsystems.Common ||
				subsystemId == WellKnownErrorSubsystems.Ufsd)
			{
				switch (code)
				{
					// Example: code 0xA0000101 equals 0x01 + 0xA0000100, so it maps to
					// VimBadParameters.
					case ((uint)0x01 + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimBadParameters;
						break;

					case ((uint)0x06 + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimUnknownFs;
						break;

					case ((uint)0x07 + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimOutOfMemory;
						break;

					case ((uint)0x0A + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimOpenCreateFile;
						break;

					// This code and the one above both map to VimOpenCreateFile. Likewise, two
					// codes further down both map to VimCancelled.
					case ((uint)0x0B + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimOpenCreateFile;
						break;

					case ((uint)0x0C + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimReadFile;
						break;

					case ((uint)0x0D + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimWriteFile;
						break;

					case ((uint)0x0E + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimNoFileExists;
						break;

					case ((uint)0x0F + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimFileExists;
						break;

					case ((uint)0x13 + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimBadFileName;
						break;

					// This case compares against the plain decimal value 206, not an offset from
					// the base used by the other cases.
					case (uint)206:
						errorCode = JalderiaErrorId.VimBadFileNameLength;
						break;

					case ((uint)0x1B + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimCreateDirectory;
						break;

					case ((uint)0x1C + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimNoFsIntegrity;
						break;

					case ((uint)0x1D + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimTimeoutExpired;
						break;

					case ((uint)0x20 + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimWriteProtected;
						break;

					case ((uint)0x23 + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimNoFreeSpace;
						break;

					case ((uint)0x24 + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimNotImplemented;
						break;

					case ((uint)0x28 + (uint)0xA0000100):
					case ((uint)0x32 + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimCancelled;
						break;

					case ((uint)0x2B + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimNeedReplay;
						break;

					case ((uint)0x35 + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimEncryption;
						break;

					case ((uint)0x31 + (uint)0xA0000100):
						errorCode = JalderiaErrorId.VimVolumesIncompatible;
						break;

					case (uint)0xffffffff:
						errorCode = JalderiaErrorId.VimUnknown;
						break;

					// Any code not listed falls back to UfsdGeneric and keeps the hex code and
					// description as its parameter.
					default:
						errorCode = JalderiaErrorId.UfsdGeneric;
						comment = ufsdComment;
						break;
				}
			}
			else if (subsystemId == WellKnownErrorSubsystems.Win32)
			{
				// Win32, Linux, Zlib and Vix have no code table: every code gets the subsystem's
				// generic id together with the formatted comment.
				errorCode = JalderiaErrorId.Win32Generic;
				comment = ufsdComment;
			}
			else if (subsystemId == WellKnownErrorSubsystems.Linux)
			{
				errorCode = JalderiaErrorId.LinuxGeneric;
				comment = ufsdComment;
			}
			else if (subsystemId == WellKnownErrorSubsystems.Imagemgm)
			{
				// Image manager codes are offsets from 0xA0000E00. Example: 0xA0000E30 is 0x30 +
				// 0xA0000E00 and maps to VimReadFile. Two offsets, 0x03 and 0x37, both give
				// VimNotImplemented.
				switch (code)
				{
					case ((uint)0x01 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimOutOfMemory;
						break;

					case ((uint)0x02 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimBadParameters;
						break;

					case ((uint)0x03 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimNotImplemented;
						break;

					case ((uint)0x04 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimBadVirtualDisk;
						break;

					case ((uint)0x06 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimOpenParentVirtualDisk;
						break;

					case ((uint)0x07 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimEndOfFile;
						break;

					case ((uint)0x08 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimBadFileNameLength;
						break;

					case ((uint)0x09 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimUnknownVirtualDiskFormat;
						break;

					case ((uint)0x0A + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimCompression;
						break;

					case ((uint)0x0C + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimCancelled;
						break;

					case ((uint)0x0D + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimWriteProtected;
						break;

					case ((uint)0x10 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimEncryption;
						break;

					case ((uint)0x30 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimReadFile;
						break;

					case ((uint)0x31 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimWriteFile;
						break;

					case ((uint)0x32 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimOpenCreateFile;
						break;

					case ((uint)0x33 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimGetFileSize;
						break;

					case ((uint)0x34 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimSetFileSize;
						break;

					case ((uint)0x35 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimGetFileTimes;
						break;

					case ((uint)0x36 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimDeleteFile;
						break;

					case ((uint)0x37 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimNotImplemented;
						break;

					case ((uint)0x38 + (uint)0xA0000E00):
						errorCode = JalderiaErrorId.VimCloseFile;
						break;

					default:
						errorCode = JalderiaErrorId.ImagemgmGeneric;
						comment = ufsdComment;
						break;
				}
			}
			else if (subsystemId == WellKnownErrorSubsystems.Socket)
				switch (code)
				{
					// Socket codes are small literal values from 1 to 4 with no base offset. Any
					// other value falls to SocketGeneric.
					case (0 + (uint)0x1):
						errorCode = JalderiaErrorId.VimSocketPollhup;
						break;

					case (0 + (uint)0x2):
						errorCode = JalderiaErrorId.VimSocketPollerr;
						break;

					case (0 + (uint)0x3):
						errorCode = JalderiaErrorId.VimSocketPollnval;
						break;

					case (0 + (uint)0x4):
						errorCode = JalderiaErrorId.VimSocketTimeout;
						break;

					default:
						errorCode = JalderiaErrorId.SocketGeneric;
						comment = ufsdComment;
						break;
				}
			else if (subsystemId == WellKnownErrorSubsystems.Zlib)
			{
				errorCode = JalderiaErrorId.ZlibGeneric;
				comment = ufsdComment;
			}
			else if (subsystemId == WellKnownErrorSubsystems.Vix)
			{
				errorCode = JalderiaErrorId.VixGeneric;
				comment = ufsdComment;
			}
			else
			{
				// Any subsystem without a branch, including WellKnownErrorSubsystems.Jalderia,
				// gets UnknownSubsystemGeneric. Its Guid is put in brackets before the code, as in
				// "[guid]0x00000005 <no description>".
				errorCode = JalderiaErrorId.UnknownSubsystemGeneric;
				comment = string.Format("[{0}]{1}", subsystemId, ufsdComment);
			}

			errorId = errorCode;
			// Always one parameter: an empty string for ids taken from a table, or the formatted
			// code and description for generic ids.
			parameters = new object[] { comment };
		}
	}
}
