/*
 * Contract for controls that have a Corners flag set and a corner radius.
 */
namespace DorbeVex.Client.Library.UI.Controls;

public interface IHaveRoundCorners
{
	Corners RoundCorners { get; set; }

	int CornerRadius { get; set; }
}
