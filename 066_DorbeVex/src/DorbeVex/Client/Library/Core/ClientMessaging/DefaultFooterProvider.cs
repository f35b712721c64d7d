using System.Drawing;

namespace DorbeVex.Client.Library.Core.ClientMessaging
{
    /// <summary>
    /// The home page footer of the editions that have no client messaging (057, 059): no footer is
    /// shown.
    /// </summary>
    public class DefaultFooterProvider : IHomePageFooterProvider
    {
        public string FooterLink => null;

        public Image FooterImage => null;

        public bool Enabled => false;
    }
}
