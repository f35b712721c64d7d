// Stands for DorbeVex.Common.ImageService, the shell32 wrapper (SHGetFileInfo, ExtractIcon) that
// the old file views (CalnoNo Domain/FileInfoService, TreeView/FSProviders/FSImagesProvider,
// DorbeVex.Library.Core.FileInfoService) ask for file type names and icons. The shell is Windows
// only: here no icon handle comes back (the callers then use their blank bitmaps), and the type
// name is the one Windows gives a type it has no program for, "DOC File".
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace DorbeVex.Common
{
    public static class ImageService
    {
        /// <summary>
        /// SHGetFileInfo flags (the callers name them three ways).
        /// </summary>
        [Flags]
        public enum SHGFI : uint
        {
            SHGFI_ICON = 0x100,
            SHGFI_TYPENAME = 0x400,
            SHGFI_LARGEICON = 0x0,
            SHGFI_SMALLICON = 0x1,
            SHGFI_USEFILEATTRIBUTES = 0x10,
            TYPENAME = SHGFI_TYPENAME,
            USEFILEATTRIBUTES = SHGFI_USEFILEATTRIBUTES,
            TypeName = SHGFI_TYPENAME,
            UseFileAttributes = SHGFI_USEFILEATTRIBUTES
        }

        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            public string szDisplayName;
            public string szTypeName;
        }

        public static SHFILEINFO GetIconInfo(string path, SHGFI flags)
        {
            SHFILEINFO info = new SHFILEINFO();
            info.szDisplayName = Path.GetFileName(path);
            info.szTypeName = string.Empty;
            if ((flags & SHGFI.SHGFI_TYPENAME) != 0)
            {
                string extension = Path.GetExtension(path);
                bool known = (flags & SHGFI.SHGFI_USEFILEATTRIBUTES) != 0 || File.Exists(path) || Directory.Exists(path);
                if (known)
                    info.szTypeName = Directory.Exists(path) ? "File Folder"
                        : string.IsNullOrEmpty(extension) ? "File" : extension.TrimStart('.').ToUpperInvariant() + " File";
            }
            return info;
        }

        public static IntPtr GetIconFromDll(string dllName, int index)
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// The image scaled down to a 16x16 list icon.
        /// </summary>
        public static Bitmap Compress2(Image image)
        {
            Bitmap small = new Bitmap(16, 16);
            using (Graphics graphics = Graphics.FromImage(small))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(image, 0, 0, 16, 16);
            }
            return small;
        }
    }
}
