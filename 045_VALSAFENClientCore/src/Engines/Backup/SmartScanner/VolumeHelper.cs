/*
 * Lists the machine's fixed drives as Volume objects for scanning. Drives created by substitution
 * are skipped, and so are drives whose file-system format cannot be read (after logging). Each
 * volume gets the drive name without its trailing separator, together with its format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using VALSAFEN.Client.Core.Engines.Tools;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    public static class VolumeHelper
    {
        [DllImport("kernel32.dll")]
        static extern uint QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, int ucchMax);

        public static Volume[] FixedVolumes()
        {
            Alphaleonis.Win32.Filesystem.DriveInfo[] drives = Alphaleonis.Win32.Filesystem.DriveInfo.GetDrives();
            List<Volume> res = new List<Volume>();

            foreach (var drive in drives)
            {
                if (drive.DriveType == DriveType.Fixed)
                {
                    if (IsSubstedDrive(drive.Name))
                    {
                        continue;
                    }
                    string format;
                    try
                    {
                        format = drive.DriveFormat;
                    }
                    catch (Exception ex)
                    {
                        System.SysLog.Error(ex, "When trying to get DriveFormat for [{0}]", drive);
                        continue;
                    }

                    // "C:\" becomes "C:", which is the form NtfsScanner prefixes with "\\.\" to
                    // open the device.
                    Volume volume = new Volume(drive.Name.TrimEnd(Path.DirectorySeparatorChar), format);
                    res.Add(volume);
                }
            }

            return res.ToArray();
        }

        private static bool IsSubstedDrive(string driveName)
        {
            // A null or empty name throws ArgumentException before any lookup.
            if (string.IsNullOrEmpty(driveName)) throw new ArgumentException("value");

            StringBuilder targetPath = new StringBuilder(250);
            string rootPath = Path.GetPathRoot(driveName);
            if (string.IsNullOrEmpty(rootPath)) throw new IOException(string.Format("Cannot resolve root path for drive {0}", driveName));

            // The device name "C:" is queried. A substituted drive maps to a DOS path such as
            // "\??\D:\dir", which contains a colon; a real volume maps to a device path without
            // one. The return value is ignored, so if the call fails the buffer stays empty and
            // the drive counts as not substituted.
            QueryDosDevice(rootPath.Replace("\\", ""), targetPath, 250);

            return targetPath.ToString().Contains(":");
        }


    }
}
