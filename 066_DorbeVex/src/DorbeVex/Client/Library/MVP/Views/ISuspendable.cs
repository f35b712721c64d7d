/*
 * Contract for objects whose suspended state can be read and set.
 */
namespace DorbeVex.Client.Library.MVP.Views;

public interface ISuspendable
{
	bool IsSuspended { get; set; }
}
