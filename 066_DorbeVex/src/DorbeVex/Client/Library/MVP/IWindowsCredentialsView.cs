/*
 * View contract for the credentials dialog: validation errors, and start and end calls around
 * fetching domains, with the end call carrying the domain list.
 */
using System;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface IWindowsCredentialsView : IView, IDisposable
{
	void ShowValidationError(string message);

	void FetchingDomainsStarted();

	void FetchingDomainsEnded(string[] domains);
}
