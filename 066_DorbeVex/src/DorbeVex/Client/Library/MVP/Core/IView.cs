/*
 * Base view contract with a result that can be true, false or null, a Shown event, and a call to
 * refresh bindings.
 */
using System;
using System.Drawing;

namespace DorbeVex.Client.Library.MVP.Core;

public interface IView : IDisposable
{
	Icon Icon { get; set; }

	bool? Result { get; set; }

	event EventHandler Shown;

	void RefreshBindings();
}
