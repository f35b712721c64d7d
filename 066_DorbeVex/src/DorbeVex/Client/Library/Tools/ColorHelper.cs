using System.Drawing;

namespace DorbeVex.Client.Library.Tools
{
    public static class ColorHelper
    {
        public static Color FromHex(string hex)
        {
            // ColorConverter accepts named colors as well as "#RRGGBB" text, and throws on text it
            // cannot parse.
            var color = new ColorConverter().ConvertFromString(hex);
            return color != null ? (Color)color : Color.Black;
        }
    }
}
