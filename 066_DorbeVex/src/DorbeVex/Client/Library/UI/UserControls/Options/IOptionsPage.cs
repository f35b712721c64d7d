/*
 * Contract for an options page with a caption that can be set.
 */
namespace DorbeVex.Client.Library.UI.UserControls.Options;

public interface IOptionsPage
{
	string Caption { get; set; }
}
