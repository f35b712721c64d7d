using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VALSAFEN.Client.Core.Settings.Rebranding;
using DorbeVex.Client.Library.Tools;

namespace PresentationLibW.Utils
{
    /// <summary>
    /// Turns the Windows Forms icons and images (application icon, rebranding banner and footer
    /// images) into WPF image sources for the home page.
    /// </summary>
    public static class ImageUtils
    {
        public static void SetSource(System.Windows.Controls.Image image, Icon icon)
        {
            image.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public static ImageSource ToImageSourceWithMemoryStream(this Icon icon)
        {
            using (var stream = new MemoryStream())
            {
                icon.Save(stream);
                stream.Position = 0;
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }

        /// <summary>
        /// A null image gives a null source.
        /// </summary>
        public static ImageSource ToImageSource(this Image image)
        {
            if (image == null)
                return null;

            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                return bitmap;
            }
        }

        public static ImageSource ToImageSource(this MetaImage metaImage)
        {
            return metaImage.ToImage().ToImageSource();
        }
    }

    /// <summary>
    /// Lets a view react to one property of its view model.
    /// </summary>
    public static class PropertyChangedExtensions
    {
        public static void SubscribeTo<T, TProperty>(this T source, Expression<Func<T, TProperty>> property, PropertyChangedEventHandler handler)
            where T : INotifyPropertyChanged
        {
            string name = ((MemberExpression)property.Body).Member.Name;
            source.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == name)
                    handler(sender, e);
            };
        }
    }
}
