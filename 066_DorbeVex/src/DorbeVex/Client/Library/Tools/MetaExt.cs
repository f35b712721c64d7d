using System;
using System.Drawing;
using Alphaleonis.Win32.Filesystem;
using Operations;
using VALSAFEN.Client.Core.Settings.Rebranding;

namespace DorbeVex.Client.Library.Tools {
    public static class MetaColorExt {
        public static Color ToColor(this MetaColor metaColor) {
            return Color.FromName(metaColor.Name);
        }
    }

    public static class MetaImageExt {
        public static Image ToImage(this MetaImage metaImage) {
            if (metaImage == null)
                return null;
            // Prefers the freshly loaded path; if a download produced no file, the stale cache is
            // removed rather than used.
            var metaImagePath = metaImage.Load(out bool downloaded);
            if (File.Exists(metaImagePath))
                return LoadImage(metaImagePath);
            if (downloaded)
                File.Delete(metaImage.CachePath);
            else if (File.Exists(metaImage.CachePath))
                return LoadImage(metaImage.CachePath);
            return null;
        }

        private static Image LoadImage(string filePath) {
            try {
                // Cloning then disposing the source releases the file lock, so the cache file can
                // later be deleted or replaced.
                using (var data = new Bitmap(filePath)) {
                    return (Bitmap) data.Clone();
                }
            } catch (ArgumentException e) {
                Operation.CurrentOrNew.Error(e);
                return null;
            }
        }
    }
}
