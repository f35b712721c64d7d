using System;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

/// <summary>
/// View side of the e-mail report settings (the options page and the scheduling step); its state
/// is bound to the IEmailReportPresenter.
/// </summary>
public interface IEmailReportView : IView, IDisposable
{
}
