/*
 * Classifies an IOException by turning it into an HRESULT, keeping its low 16 bits and comparing
 * them with fixed codes. Each predicate checks one or two codes and shares no state with the
 * others.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace DorbeVex.Common
{
	public static class IOExceptionExtensions
	{
		public static bool FileIsLocked(this IOException exception)
		{
			// The mask keeps only the low word. For example, an HRESULT whose low word is 0x0020
			// gives num 0x20, so this method returns true.
			long num = Marshal.GetHRForException(exception) & 0xffff;
			return ((num == 0x21) || (num == 0x20));
		}

		public static bool NotEnoughDiskSpace(this IOException exception)
		{
			long num = Marshal.GetHRForException(exception) & 0xffff;
			return ((num == 0x27) || (num == 0x70));
		}

		public static bool NetworkDriveNotAvailable(this IOException exception)
		{
			long num = Marshal.GetHRForException(exception) & 0xffff;
			// 0x13AB also fits in the low word, so it is compared the same way as the one-byte
			// codes.
			return ((num == 0x40) || (num == 0x13AB));
		}

		public static bool NetworkPathNotFound(this IOException exception)
		{
			long num = Marshal.GetHRForException(exception) & 0xffff;
			return (num == 0x35);
		}

		public static bool UnexpectedNetworkErrorOccurred(this IOException exception)
		{
			long num = Marshal.GetHRForException(exception) & 0xffff;
			return (num == 0x3B);
		}

		public static bool PathNotFound(this IOException exception)
		{
			long num = Marshal.GetHRForException(exception) & 0xffff;
			return (num == 0x3);
		}

	}
}
