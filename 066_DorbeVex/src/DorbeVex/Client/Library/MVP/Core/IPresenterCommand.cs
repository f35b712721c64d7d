/*
 * Command contract shaped like ICommand, where a caller checks CanExecute before Execute and
 * checks again after CanExecuteChanged.
 */
using System;

namespace DorbeVex.Client.Library.MVP.Core;

public interface IPresenterCommand
{
	bool CanExecute(object parameter);

	void Execute(object parameter);

	event EventHandler CanExecuteChanged;
}
