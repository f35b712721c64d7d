/*
 * Builds and caches the icon lists for a folder tree view and for small (16x16) and large (32x32)
 * list views, served through one lazily created shared instance. The constructor fills the tree
 * list with three shell32 icons at positions 0, 1 and 2, and puts a fallback file image at index 0
 * of both list-view lists. Extension lookups ask the shell for that extension's icons and append
 * one bitmap to each list-view list, so both lists stay index-aligned. Each lookup is cached
 * twice: by the shell's icon index and by the ".ext" key. Tree lookups choose 0, 1 or 2 from the
 * shape of the folder path.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using DorbeVex.Common;

namespace CalnoNo.TreeView.FSProviders
{
    public class FSImagesProvider : ITreeImagesProvider
    {
        /// <summary>
        /// The instance is built on the first read and the same object is returned on every later
        /// read.
        /// </summary>
        public static FSImagesProvider Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = GetImageProvider();
                }

                return _instance;
            }
        }

        private static FSImagesProvider _instance = null;

        private static FSImagesProvider GetImageProvider()
        {
            lock (_lockFlag)
            {
                return new FSImagesProvider();
            }
        }

        private static object _lockFlag = new object();

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        private ImageList treeViewImageList;
        private ImageList listViewSmallImageList;
        private ImageList listViewLargeImageList;

        /// <summary>
        /// Maps the shell's system icon index (iIcon) to a list-view position, so extensions that
        /// share one shell icon share one entry instead of adding duplicate bitmaps.
        /// </summary>
        private Hashtable tbl_iIcon_idx_lv = new Hashtable();
        /// <summary>
        /// Maps a ".ext" key to its final list-view index. Every lookup is stored here, including
        /// those that fell back to 0, so the shell is queried once per extension.
        /// </summary>
        private Hashtable tbl_path_view_idx = new Hashtable();

        private FSImagesProvider()
        {
            // Add order matters here: positions 0, 1 and 2 are the values that GetIndexInTreeView
            // and GetSelectedIndexInTreeView hand out.
            treeViewImageList = new ImageList();
            treeViewImageList.ImageSize = new Size(16, 16);

            listViewSmallImageList = new ImageList();
            listViewSmallImageList.ImageSize = new Size(16, 16);
            listViewLargeImageList = new ImageList();
            listViewLargeImageList.ImageSize = new Size(32, 32);

            Bitmap closedFolderBitmap;
            // A blank bitmap stands in when the icon can't be loaded, so position 0 stays filled
            // and later positions don't shift.
            IntPtr iconHandle = ImageService.GetIconFromDll(Environment.SystemDirectory + @"\shell32.dll", 3);
            if (iconHandle == IntPtr.Zero)
                closedFolderBitmap = new Bitmap(16, 16);
            else
                closedFolderBitmap = ImageService.Compress2(Bitmap.FromHicon(iconHandle));
            treeViewImageList.Images.Add(closedFolderBitmap);

            Bitmap openFolderBitmap;
            iconHandle = ImageService.GetIconFromDll(Environment.SystemDirectory + @"\shell32.dll", 4);
            if (iconHandle == IntPtr.Zero)
                openFolderBitmap = new Bitmap(16, 16);
            else
                openFolderBitmap = ImageService.Compress2(Bitmap.FromHicon(iconHandle));
            treeViewImageList.Images.Add(openFolderBitmap);

            Bitmap computerFolderBitmap;
            iconHandle = ImageService.GetIconFromDll(Environment.SystemDirectory + @"\shell32.dll", 8);
            if (iconHandle == IntPtr.Zero)
                computerFolderBitmap = new Bitmap(16, 16);
            else
                computerFolderBitmap = ImageService.Compress2(Bitmap.FromHicon(iconHandle));

            treeViewImageList.Images.Add(computerFolderBitmap);


            Bitmap unknownBitmap;
            iconHandle = ImageService.GetIconFromDll(Environment.SystemDirectory + @"\shell32.dll", 0);
            // The fallback is 32x32 because it also fills the large list; the small copy is made
            // by Compress2. Index 0 of both lists is the default result of GetListViewIndexByExt.
            if (iconHandle == IntPtr.Zero)
                unknownBitmap = new Bitmap(32, 32);
            else
                unknownBitmap = Bitmap.FromHicon(iconHandle);
            // These static properties are set only by the constructor, so they are null until
            // Instance is first read.
            UnknownFileSmallImage = ImageService.Compress2(unknownBitmap);
            listViewSmallImageList.Images.Add(UnknownFileSmallImage);
            UnknownFileLargeImage = unknownBitmap;
            listViewLargeImageList.Images.Add(UnknownFileLargeImage);
        }


        public static Image UnknownFileSmallImage { get; private set; }
        public static Image UnknownFileLargeImage { get; private set; }

        public ImageList TreeViewImages
        {
            get { return treeViewImageList; }
        }

        public ImageList ListViewSmallImages
        {
            get { return listViewSmallImageList; }
        }

        public ImageList ListViewLargeImages
        {
            get { return listViewLargeImageList; }
        }

        public int GetIndexInListView(object item)
        {
            string path = (string) item;
            string ext = String.Empty;
            // The extension is the text after the last dot, for example "b.tar.gz" gives "gz";
            // with no dot it stays empty and is looked up as ".".
            int lastExtIndex = path.LastIndexOf(".");
            if (lastExtIndex != -1)
                ext = path.Substring(lastExtIndex + 1, path.Length - lastExtIndex - 1);
            return GetListViewIndexByExt(ext);
        }

        public int GetIndexInListView(string extension)
        {
            return GetListViewIndexByExt(extension);
        }




        private int GetListViewIndexByExt(string ext)
        {
            // The shell is queried with a bare name such as ".txt"; SHGFI_USEFILEATTRIBUTES lets
            // it resolve the icon from the name alone, without the file existing.
            string tmpFileName = "." + ext;
            int ind = 0;

            if (tbl_path_view_idx[tmpFileName] == null)
            {
                ImageService.SHFILEINFO shinfoLarge = ImageService.GetIconInfo(tmpFileName,
                    ImageService.SHGFI.SHGFI_LARGEICON | ImageService.SHGFI.SHGFI_ICON | ImageService.SHGFI.SHGFI_USEFILEATTRIBUTES);
                ImageService.SHFILEINFO shinfoSmall = ImageService.GetIconInfo(tmpFileName,
                    ImageService.SHGFI.SHGFI_SMALLICON | ImageService.SHGFI.SHGFI_ICON | ImageService.SHGFI.SHGFI_USEFILEATTRIBUTES);

                
                // Only the large icon's iIcon is used as the dedup key.
                if (tbl_iIcon_idx_lv[shinfoLarge.iIcon] == null)
                {
                    if (shinfoLarge.hIcon != IntPtr.Zero || shinfoSmall.hIcon != IntPtr.Zero)
                    {
                        Bitmap lvLargeBitmap=null;
                        Bitmap lvSmallBitmap =null;

                        if (shinfoLarge.hIcon != IntPtr.Zero)
                            lvLargeBitmap = Bitmap.FromHicon(shinfoLarge.hIcon);
                        if (shinfoSmall.hIcon != IntPtr.Zero)
                            lvSmallBitmap = Bitmap.FromHicon(shinfoSmall.hIcon);

                        // When only one size came back, the missing one is derived from the other,
                        // so exactly one image is added to each list.
                        if (shinfoLarge.hIcon == IntPtr.Zero)
                            lvLargeBitmap = Bitmap.FromHicon(shinfoSmall.hIcon);
                        if (shinfoSmall.hIcon == IntPtr.Zero)
                            lvSmallBitmap = ImageService.Compress2(lvLargeBitmap);

                        listViewSmallImageList.Images.Add(lvSmallBitmap);
                        listViewLargeImageList.Images.Add(lvLargeBitmap);

                        // This position is valid in both lists because every add above goes to
                        // both.
                        ind = listViewSmallImageList.Images.Count - 1;
                        tbl_iIcon_idx_lv.Add(shinfoLarge.iIcon, ind);
                    }
                }
                else
                    ind = (int)tbl_iIcon_idx_lv[shinfoLarge.iIcon];

                // The shell's icon handles are released after the bitmaps have been built from
                // them.
                if (shinfoLarge.hIcon != IntPtr.Zero)
                    DestroyIcon(shinfoLarge.hIcon);
                if (shinfoSmall.hIcon != IntPtr.Zero)
                    DestroyIcon(shinfoSmall.hIcon);

                // If neither handle was returned, ind is still 0, so the extension maps to the
                // fallback image.
                tbl_path_view_idx.Add(tmpFileName, ind);
            }
            return (int)tbl_path_view_idx[tmpFileName];
        }

        /// <summary>
        /// Resolves the path's extension and returns the matching 16x16 image.
        /// </summary>
        public Image GetIcon(string path)
        {
            int imageIndex = GetIndexInListView(path);
            return listViewSmallImageList.Images[imageIndex];
        }

        /// <summary>
        /// Returns 2 when the first backslash is the last character, for example "C:\"; "C:\Temp"
        /// gives 0. An empty tag gives -1 == -1 and also returns 2.
        /// </summary>
        public int GetIndexInTreeView(object tag)
        {
            string curDirName = (string)tag;
            int tt = curDirName.IndexOf(@"\");
            if (tt == curDirName.Length - 1) return 2;
            
            return 0; // closed folder
        }

        /// <summary>
        /// This is the same test as the unselected case, but non-root folders get 1 instead of 0.
        /// </summary>
        public int GetSelectedIndexInTreeView(object tag)
        {
            string curDirName = (string)tag;
            int tt = curDirName.IndexOf(@"\");
            if (tt == curDirName.Length - 1) return 2;
            
            return 1;// open folder
        }
    }
}
