/*
 * Contract for a home page footer: a link, an image and an on/off flag.
 */
using System.Drawing;

namespace DorbeVex.Client.Library.Core.ClientMessaging
{
	public interface IHomePageFooterProvider
	{
		string FooterLink { get; }
		Image FooterImage { get; }
		bool Enabled { get; }
	}
}
