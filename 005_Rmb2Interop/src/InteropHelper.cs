using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Rmb2.Interop.ErrorManager;
using Rmb2.Interop.InternalTypes;
using Rmb2.Interop.InternalTypes.NativeEnums;
using Rmb2.Interop.PublicTypes;
using Rmb2.Interop.PublicTypes.InteropEnums;
using Rmb2.Interop.PublicTypes.NativeEnums;
using System.IO;

namespace Rmb2.Interop
{
    /// <summary>
    /// Some common helpful operations for managed wrapper
    /// </summary>
    internal static class InteropHelper
    {
        /// <summary>
        /// Split a null terminated char array to a list
        /// </summary>
        /// <param name="ch">A null terminated char array</param>
        /// <returns>Method returns a collection of strings</returns>
        internal static IEnumerable<String> SplitArrayToList(Char[] ch)
        {
            // Each string ends at a null; a null right after the previous terminator, or at index
            // 0, ends the list. For example "a\0b\0\0" gives "a" and "b".
            List<String> lst = new List<string>();

            int start = 0;

            for (int i = 0; i < ch.Length; i++)
            {
                if (ch[i] == 0)
                {
                    if (i == start)
                    {
                        // An empty entry cannot be represented, because two nulls in a row always
                        // mean the end of the list.
                        break;
                    }
                    else
                    {
                        // Characters after the last null are never added, so a buffer without a
                        // terminator loses its final string.
                        lst.Add(new String(ch, start, i - start));
                        start = i + 1;
                    }
                }
            }

            return lst;
        }

        /// <summary>
        /// Splits a string to a collection, uses a \0 separator to split
        /// </summary>
        /// <param name="source">Source</param>
        /// <returns>Collection of strings</returns>
        internal static IEnumerable<String> SplitStringToList(String source)
        {
            // Throws NullReferenceException on a null source.
            return SplitArrayToList(source.ToCharArray());
        }

        /// <summary>
        /// Splits an array of strings to a generic dictionary of strings
        /// </summary>
        /// <param name="ch">Source array</param>
        /// <returns>Generic dictionary</returns>
        /// <remarks>Used to convert results like:
        /// "A value\0A\0\0B value\0B\0\0\0"
        /// to a generic dictionary of string/string
        /// </remarks>
        internal static Dictionary<String, String> SplitArrayToDictionary(Char[] ch)
        {
            Dictionary<String, String> lst = new Dictionary<string, string>();

            Int32 start = 0;

            String key = String.Empty;

            try
            {
                // Layout is key\0value\0\0, repeated, and ends with a third null. For example "A
                // value\0A\0\0" gives the key "A value" with the value "A".
                for (int i = 0; i < ch.Length; i++)
                {
                    if (ch[i] == 0)
                    {
                        // Reading i+1 and i+2 can go past the end of a buffer that is not
                        // terminated; the IndexOutOfRangeException is caught below and wrapped in
                        // an RmbException.
                        if (ch[i + 1] == 0)
                        {
                            if (i > 0)
                            {
                                String value = new String(ch, start, i - start);
                                // A key that appears twice makes Dictionary.Add throw, and that is
                                // wrapped as a parse error as well.
                                lst.Add(key, value);
                            }

                            start = i + 2;

                            if (ch[i + 2] == 0)
                            {
                                break;
                            }

                            // Together with the loop's own increment, this skips both nulls of the
                            // pair.
                            i++;
                        }
                        else
                        {
                            // A single null ends the key, and the value begins after it.
                            key = new String(ch, start, i - start);
                            start = i + 1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new RmbException("Error parsing native results list", ex, ch);
            }

            return lst;
        }

        /// <summary>
        /// Combines a generic dictionary to an array of chars
        /// </summary>
        /// <param name="source">Source dictionary</param>
        /// <returns>Array of chars</returns>
        internal static Char[] CombineDictionaryToArray(IDictionary<String, String> source)
        {
            StringBuilder strb = new StringBuilder();
            foreach (KeyValuePair<String, String> kvp in source)
            {
                // Writes key\0value\0\0 for each entry, and the final \0 adds the extra null the
                // parser uses to detect the end.
                strb.AppendFormat("{0}{1}{2}", kvp.Key, '\0', kvp.Value);
                strb.Append('\0', 2);
            }

            // With an empty dictionary the result is a single null.
            strb.Append('\0');

            Char[] ch = new Char[strb.Length];
            strb.CopyTo(0, ch, 0, strb.Length);

            return ch;
        }

        internal static StringBuilder CombineListToStringBuilder(System.Collections.IEnumerable source)
        {
            StringBuilder stb = new StringBuilder();
            foreach (Object obj in source)
            {
                // Each item is written with ToString followed by \0, and a closing \0 ends the
                // list. For example ["a","b"] becomes "a\0b\0\0".
                stb.AppendFormat("{0}{1}", obj, '\0');
            }
            stb.Append('\0');

            return stb;
        }

        internal static Char[] CombineListToArray(System.Collections.IEnumerable source)
        {
            StringBuilder stb = CombineListToStringBuilder(source);

            Char[] ch = new Char[stb.Length];
            stb.CopyTo(0, ch, 0, stb.Length);

            return ch;
        }

        internal static String CombineListToString(System.Collections.IEnumerable source)
        {
            return CombineListToStringBuilder(source).ToString();
        }

        private static String CombineListToString2(System.Collections.IEnumerable source)
        {
            return new String(CombineListToArray(source));
        }

        /// <summary>
        /// For recieving char array from native call through pointer,
        /// this method allocates memory for a character array
        /// </summary>
        /// <param name="arrayLenght">Length of destination array</param>
        /// <returns>Pointer to allocated memory</returns>
        internal static IntPtr GetPtrForCharArray(Int32 arrayLenght)
        {
            // The size is counted in system characters, which is 2 bytes on Unicode Windows. The
            // caller owns the block and must release it with Marshal.FreeHGlobal.
            var ptr = Marshal.AllocHGlobal(Marshal.SystemDefaultCharSize * arrayLenght);
            return ptr;
        }

        /// <summary>
        /// For receiving char array from native call through pointer
        /// this method convert the data to managed object
        /// </summary>
        /// <param name="pnt">Pointer to allocated memory</param>
        /// <param name="arrayLenght">Length of destination array</param>
        /// <returns>Character array</returns>
        internal static Char[] GetCharArrayValuesFromPointer(IntPtr pnt, Int32 arrayLenght)
        {
            if (pnt == IntPtr.Zero)
            {
                throw new RmbException("Can not get value, pointer is zero");
            }

            Char[] ch = new char[arrayLenght];
            // Exactly arrayLenght characters are copied, so the block must hold at least that
            // many.
            Marshal.Copy(pnt, ch, 0, arrayLenght);
            return ch;
        }

        /// <summary>
        /// Checks string for length and
        /// throws exception if it is greater than 260
        /// </summary>
        /// <param name="source">A string</param>
        internal static void CheckMaxLength(String source)
        {
            CheckMaxLength(source, 260);
        }

        /// <summary>
        /// Checks string for length and
        /// throws exception if it is greater than the
        /// <paramref name="maxValue"/>
        /// </summary>
        /// <param name="source">A string</param>
        /// <param name="maxValue">Maximum value</param>
        internal static void CheckMaxLength(String source, Int32 maxValue)
        {
            // Null is accepted; only strings longer than maxValue throw.
            if (source != null && source.Length > maxValue)
            {
                throw new RmbException(String.Format("Maximal length of string exceeded, limit: {0}", maxValue));
            }
        }

        /// <summary>
        /// Checks and converts a native unsigned integer to a managed enumeration
        /// </summary>
        /// <typeparam name="T">Managed enumeration type</typeparam>
        /// <param name="sourceValue">Native integer value</param>
        /// <returns>Managed enumeration type</returns>
        internal static T GetCheckedValue<T>(UInt32 sourceValue) where T : struct
        {
            //Convert source value to a string
            String sourceString = sourceValue.ToString();
            //Get the destination type
            Type destType = typeof(T);
            //If destination is not an enum, get outa here
            if (!destType.IsEnum)
            {
                throw new RmbException(
                    String.Format(
                        "Can not cast native result {0} to {1}: {2}", sourceString, destType.Name,
                        "Type given must be an Enum"));
            }

            // The value is cast to Int32 before the check, so flag combinations that are not
            // declared members are rejected, and so are values above Int32.MaxValue.
            if (Enum.IsDefined(destType, (Int32)sourceValue))
            {
                //Try to convert
                try
                {
                    return (T)Enum.Parse(destType, sourceString, true);
                }
                catch (Exception ex)
                {
                    throw new RmbException(
                        String.Format(
                            "Can not cast native result {0} to {1}: {2}", sourceString, destType.Name,
                            ex.Message), ex);
                }
            }

            throw new RmbException(
                String.Format(
                    "Can not cast native result {0} to {1}: {2}", sourceString, destType.Name,
                    "Given value does not exist in a specified enumeration"));
        }

        /// <summary>
        /// Converts native Rmb2Platform value to managed Platform enumeration
        /// </summary>
        /// <param name="source">Source Rmb2Platform value</param>
        /// <returns>Platform value</returns>
        internal static Platform NativeToManagedPlatforms(Rmb2Platform source)
        {
            return GetCheckedValue<Platform>((UInt32)source);
        }

        /// <summary>
        /// Converts managed Platform enumeration value to native Rmb2Platform value
        /// </summary>
        /// <param name="source">Platform value</param>
        /// <returns>Value of Rmb2Platform</returns>
        static Rmb2Platform ManagedToNativePlatforms(Platform source)
        {
            return (Rmb2Platform)source;
        }

        /// <summary>
        /// Formats current size in bytes to a human-readable form
        /// </summary>
        /// <param name="uLongNum">Size in bytes</param>
        /// <param name="fIncludeBytes">Indicates whether to include byte count in a string</param>
        /// <param name="fSpeed">Indicates whether to format a string as speed (e.g. x MBs)</param>
        /// <returns>Formatted string</returns>
        internal static String GetFormattedSize(this Int64 uLongNum, Boolean fIncludeBytes = true, Boolean fSpeed = false)
        {
            Int64 u64BytesPerSecond = uLongNum;
            String[] bytesIdentifiers = { "GB", "MB", "KB", "Bytes" };
            String[] speedIdentifiers = { "GBps", "MBps", "KBps", "Bps" };
            Int32 quotient = 0;
            Int32 remainder = 0;
            Int32 i = -1;

            // Gigabyte, megabyte, kilobyte and byte units are tried in that order, and the first
            // non-zero quotient wins. Example: 1610612736 bytes gives quotient 1 and remainder 5,
            // shown as "1.5 GB (1610612736 Bytes)".
            if (0 != u64BytesPerSecond / (1024 * 1024 * 1024))
            {
                // The size is greater than a gigabyte
                quotient = Convert.ToInt32(u64BytesPerSecond / (1024 * 1024 * 1024));
                // The remainder is the tenths of the unit, truncated rather than rounded, and a
                // zero remainder leaves out the decimal part.
                remainder = Convert.ToInt32(
                    (u64BytesPerSecond % (1024 * 1024 * 1024)) * 10 / (1024 * 1024 * 1024));
                i = 0;
            }
            else if (0 != u64BytesPerSecond / (1024 * 1024))
            {
                // The size is greater than a megabyte
                quotient = Convert.ToInt32(u64BytesPerSecond / (1024 * 1024));
                remainder = Convert.ToInt32(
                    (u64BytesPerSecond % (1024 * 1024)) * 10 / (1024 * 1024));
                i = 1;
            }
            else if (0 != u64BytesPerSecond / 1024)
            {
                // The size is greater than a kilobyte
                quotient = Convert.ToInt32(u64BytesPerSecond / 1024);
                remainder = Convert.ToInt32((u64BytesPerSecond % 1024) * 10 / 1024);
                i = 2;
            }
            else
            {
                // The size is less than a kilobyte
                quotient = Convert.ToInt32(u64BytesPerSecond);
                remainder = 0;
                i = 3;
            }

            // Now do the actual formatting.

            String result = remainder != 0 ? String.Format("{0}.{1}", quotient, remainder) : String.Format("{0}", quotient);
            // The byte count in parentheses is added only for sizes of a kilobyte or more, and
            // never when the value is formatted as a speed.
            if (fIncludeBytes && !fSpeed && i < 3)
            {
                result = String.Format("{0} {1} ({2} Bytes)", result, bytesIdentifiers[i], u64BytesPerSecond);
            }
            else
            {
                // Only add the correct identifier (KB, MB)
                String[] usedIdentifiers = fSpeed ? speedIdentifiers : bytesIdentifiers;
                result = String.Format("{0} {1}", result, usedIdentifiers[i]);
            }
            return result;
        }

        /// <summary>
        /// Converts STORAGE_BUS_TYPE value to a string
        /// </summary>
        /// <param name="busType">Bus type value</param>
        /// <returns>Bus type value in a human readable string</returns>
        internal static String BusTypeToString(this STORAGE_BUS_TYPE busType)
        {
            switch (busType)
            {
                case STORAGE_BUS_TYPE.BusType1394:
                    return "FireWire Device";
                case STORAGE_BUS_TYPE.BusTypeSd:
                case STORAGE_BUS_TYPE.BusTypeMmc:
                    return "SD/MMC Card";
                default:
                    // Every bus type not matched above, including non-USB buses, is shown as a USB
                    // drive.
                    return "USB Drive";
            }
        }

        /// <summary>
        /// Determines if a device is removable or not
        /// </summary>
        /// <param name="busType">Bus type</param>
        /// <param name="mediaType">Media type</param>
        /// <returns>Value indicating if a device is removable or not</returns>
        internal static Boolean IsRemovableMedia(this STORAGE_BUS_TYPE busType, MEDIA_TYPE mediaType)
        {
            // The media type decides first, and the bus type is checked only when it is not
            // RemovableMedia.
            if (mediaType == MEDIA_TYPE.RemovableMedia)
            {
                return true;
            }

            switch (busType)
            {
                case STORAGE_BUS_TYPE.BusType1394:
                case STORAGE_BUS_TYPE.BusTypeUsb:
                case STORAGE_BUS_TYPE.BusTypeSd:
                case STORAGE_BUS_TYPE.BusTypeMmc:
                    return true;
            }

            return false;
        }

        internal static Rmb2ResultCode GetVolumesByDiskNumber(uint DiskNumber, out List<VolumeInfo> VolumeList)
        {
            StringBuilder VolumeName = new StringBuilder(260);
            List<VolumeInfo> Volumes = new List<VolumeInfo>();

            // The 260 passed here matches the buffer capacity set above.
            var FindHandle = Win32Methods.FindFirstVolumeW(VolumeName, 260);

            if (FindHandle == Win32Constans.INVALID_HANDLE_VALUE)
            {
                VolumeList = Volumes;
                return Rmb2ResultCode.RMB2_VOLUME_FIND_ERROR;
            }

            do
            {
                // Critical-error dialogs are suppressed while a volume is opened, so volumes with
                // no media in them fail quietly instead of showing a prompt.
                Win32Methods.SetErrorMode(ErrorModes.SEM_FAILCRITICALERRORS);
                // Volume GUID paths end in a backslash, and CreateFile needs the path without it
                // to open the volume device itself.
                VolumeName.Length = VolumeName.Length - 1;
                IntPtr Volume = Win32Methods.CreateFileW(VolumeName.ToString(), FileAccess.ReadWrite,
                    FileShare.ReadWrite, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero);
                Win32Methods.SetErrorMode(ErrorModes.SYSTEM_DEFAULT);

                if (Volume != Win32Constans.INVALID_HANDLE_VALUE)
                {
                    VOLUME_DISK_EXTENTS diskExtents;
                    IntPtr diskExtentsPtr = IntPtr.Zero;

                    try
                    {
                        int size = Marshal.SizeOf(typeof(VOLUME_DISK_EXTENTS));
                        diskExtentsPtr = Marshal.AllocHGlobal(size);

                        uint retSize;
                        // The control code asks for the volume's disk extents. A volume that spans
                        // more than one disk does not fit this buffer, so the call fails and that
                        // volume is skipped.
                        if (!Win32Methods.DeviceIoControl(Volume, 0x00560000u,
                            IntPtr.Zero, 0, diskExtentsPtr, (uint)size, out retSize, IntPtr.Zero))
                        {
                            Win32Methods.CloseHandle(Volume);
                            // Inside a do-while, continue goes to the FindNextVolumeW condition,
                            // so enumeration moves on to the next volume, and the finally block
                            // still frees the buffer.
                            continue;
                        }

                        diskExtents = (VOLUME_DISK_EXTENTS)Marshal.PtrToStructure(diskExtentsPtr, typeof(VOLUME_DISK_EXTENTS));
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(diskExtentsPtr);
                    }

                    // Only the first extent is compared, so a volume is matched by the disk its
                    // first extent lies on.
                    if (diskExtents.Extents[0].DiskNumber == DiskNumber)
                    {
                        Volumes.Add(new VolumeInfo
                        {
                            VolumeGUID = VolumeName.ToString(),
                            StartingOffset = diskExtents.Extents[0].StartingOffset,
                            VolumeLength = diskExtents.Extents[0].ExtentLength
                        });
                    }

                    Win32Methods.CloseHandle(Volume);
                }

            } while (Win32Methods.FindNextVolumeW(FindHandle, VolumeName, 260));

            Win32Methods.FindVolumeClose(FindHandle);

            ExtentsComparer ExtComparer = new ExtentsComparer();
            // Volumes are ordered by starting offset, which is their physical order on the disk.
            Volumes.Sort(ExtComparer);

            VolumeList = Volumes;

            return Rmb2ResultCode.RMB2_RESULT_SUCCESS;
        }

        internal class VolumeInfo
        {
            public String VolumeGUID;
            public long StartingOffset;
            public long VolumeLength;
        }

        class ExtentsComparer : IComparer<VolumeInfo>
        {
            public int Compare(VolumeInfo x, VolumeInfo y)
            {
                return Comparer<long>.Default.Compare(x.StartingOffset, y.StartingOffset);
            }
        }
    }
}
