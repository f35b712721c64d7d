/*
 * View side of the filter-lists options, which adds only a warning message.
 */
using System;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface IOptionsFilterListsView : IView, IDisposable
{
	void NotifyWarning(string message);
}
