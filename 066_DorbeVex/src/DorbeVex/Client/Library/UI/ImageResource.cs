using System.Drawing;
using System.IO;

namespace DorbeVex.Client.Library
{
    /// <summary>
    /// The client's images and icons, read by the forms and wizards. The first commit holds no image
    /// files: each is a blank placeholder (the system application icon for the icons) until the
    /// build reloads the branded application icon from its file.
    /// </summary>
    public static class ImageResource
    {
        private static Icon applicationIcon = SystemIcons.Application;

        public static Icon ApplicationIcon
        {
            get { return applicationIcon; }
        }

        public static Icon MenuRecover
        {
            get { return SystemIcons.Application; }
        }

        public static Icon MenuDelete
        {
            get { return SystemIcons.Application; }
        }

        public static readonly Image WaitAjaxBig = Blank(32, 32);

        public static readonly Image WaitAjaxSmall = Blank(16, 16);

        public static readonly Image Refresh = Blank(16, 16);

        public static readonly Image WaitBoxBackground = Blank(1, 1);

        public static readonly Image WizardBackground = Blank(1, 1);

        public static readonly Image LocalBackupBackground = Blank(1, 1);

        public static readonly Image HomePageBanner = Blank(1, 1);

        /// <summary>
        /// Uses the icon file the branding names, when there is one.
        /// </summary>
        public static void ReloadIconFromFile(string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                applicationIcon = new Icon(path);
            }
        }

        private static Image Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }
    }
}
