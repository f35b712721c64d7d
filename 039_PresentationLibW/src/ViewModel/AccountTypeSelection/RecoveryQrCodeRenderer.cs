using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Integration.QrCode;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Draws text as a black-on-white QR code (037's encoder), each module a square of
    /// moduleSize pixels, with a white quiet zone of quietZone modules around it.
    /// </summary>
    public sealed class RecoveryQrCodeRenderer
    {
        public BitmapSource Render(string text, int moduleSize, int quietZone)
        {
            var modules = QrCodeEncoder.EncodeBytes(Encoding.UTF8.GetBytes(text ?? string.Empty));
            var count = modules.GetLength(0);
            var size = (count + 2 * quietZone) * moduleSize;
            var pixels = new byte[size * size];
            for (var i = 0; i < pixels.Length; i++)
                pixels[i] = 0xFF;

            for (var y = 0; y < count; y++)
                for (var x = 0; x < count; x++)
                {
                    if (!modules[y, x])
                        continue;
                    var top = (y + quietZone) * moduleSize;
                    var left = (x + quietZone) * moduleSize;
                    for (var dy = 0; dy < moduleSize; dy++)
                        for (var dx = 0; dx < moduleSize; dx++)
                            pixels[(top + dy) * size + left + dx] = 0x00;
                }

            var bitmap = BitmapSource.Create(size, size, 96, 96, PixelFormats.Gray8, null, pixels, size);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
