/*
 * Answers questions about a source file for the copy code: which drive it sits on, whether it can
 * be opened for reading, and whether its drive is a local disk. The drive name from GetDeviceName,
 * such as "C:", is the form IsFileLocal matches against WMI DeviceID values. Problems are logged
 * through SysLog; GetDeviceName then throws, while IsFileLocal answers true.
 */
using System;
using System.IO;
using System.Management;
using DorbeVex.Common;

namespace VSBackup
{
    public class FileStateDetector
    {
        /// <summary>
        /// Return device name of input file as X:
        /// Sourse and Destination files may be on different devices 
        /// </summary>
        /// <param name="fileName">Name of the copying file</param>
        /// <returns>Device name X:</returns>
        public static string GetDeviceName(string fileName)
        {
            try
            {
                FileInfo sourceFileInfo = new FileInfo(fileName);
                string deviceName = sourceFileInfo.Directory.Root.ToString();
                // Drops the trailing separator of the root, e.g. "C:\" becomes "C:".
                deviceName = deviceName.Substring(0, deviceName.Length - 1);

                return deviceName;
            }
            catch (Exception e)
            {
                SysLog.Error(e, "Can't detect device name: " + fileName);
                // The original exception is only logged; the thrown one carries a fixed message.
                throw new ApplicationException("Can't detect device name of source file");
            }
        }

		/// <summary>
		/// Trying to open file for copying
		/// </summary>
		/// <returns>If unable to open file - return True, else return False </returns>
        public static bool IsFileLocked(string fileName)
        {
            FileInfo myFile = new FileInfo(fileName);
            FileStream myStream = null;

            try
            {
                // Opened only to test access, and closed in finally.
                myStream = myFile.OpenRead();
                return false;
            }
            catch (IOException)
            {
                // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
                // a missing file also reports true; other exception types propagate.
                return true;
            }
            finally
            {
                if (myStream != null)
                {
                    myStream.Close();
                }
            }
        }

        public static bool IsFileLocal(string volume) 
        {

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_LogicalDisk");
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();

                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    // DeviceID has the "C:" form, so volume must come from GetDeviceName.
                    object managementObjectValue = managementObject["DeviceID"];
                    if ((managementObjectValue != null) && (managementObjectValue.ToString() == volume))
                    {
                        managementObjectValue = managementObject["DriveType"];
                        if (managementObjectValue == null)
                        {
                            SysLog.Error(null, "Can't detect drive type to detect whether drive is local or not: " + volume);
                            return true;
                        }
                        // DriveType is a WMI uint32 and arrives boxed as UInt32, which this
                        // unboxing cast requires.
                        uint driveType = (uint)managementObjectValue;
                        //Unknown
                        if (driveType == 0)
                        {
                            SysLog.Error(null, "Unknown drive type. Can't detect whether drive is local or not: " + volume);
                            return true;
                        }
                        // 3 is the Win32_LogicalDisk DriveType for a local disk; removable,
                        // network and other types give false.
                        return driveType == 3;
                    }
                }
                SysLog.Error(null, "Can't find drive to detect whether drive is local or not: " + volume);
                // An unlisted drive, like every other failure here, counts as local.
                return true;

            }
            catch (Exception e)
            {
                SysLog.Error(e, "Error while detecting whether drive is local or not: " + volume);
                return true;
            }
        }
    }
}
