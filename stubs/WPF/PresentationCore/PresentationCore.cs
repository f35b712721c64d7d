// Stand-in for WPF's PresentationCore under Mono (see PresentationCore.csproj): the types ValleLin
// touches, in the namespaces and assembly of the real ones.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Interop
{
    public enum RenderMode
    {
        Default,
        SoftwareOnly
    }

    /// <summary>
    /// Windows are not drawn here: an icon converts to no image.
    /// </summary>
    public static class Imaging
    {
        public static Media.Imaging.BitmapSource CreateBitmapSourceFromHIcon(IntPtr icon, Int32Rect sourceRect, Media.Imaging.BitmapSizeOptions sizeOptions)
        {
            return null;
        }
    }
}

namespace System.Windows.Media
{
    public static class RenderOptions
    {
        public static Interop.RenderMode ProcessRenderMode { get; set; }
    }

    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
    }

    public class BitmapSizeOptions
    {
        public static BitmapSizeOptions FromEmptyOptions()
        {
            return new BitmapSizeOptions();
        }
    }
}

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
    }
}
