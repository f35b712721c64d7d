using System;

namespace DorbeVex.Client.Library.UI.Tools
{
	/// <summary>
	/// Adapts a parameterless action and predicate to ICommand; the command parameter is ignored in
	/// both Execute and CanExecute.
	/// </summary>
	internal class DelegateCommand : ICommand
	{
		private readonly Action execute;

		private readonly Func<bool> canExecute;

		public event EventHandler CanExecuteChanged;

		public DelegateCommand(Action execute, Func<bool> canExecute)
		{
			Guard.AgainstNull<Action>(execute, o.gm(730801917));
			Guard.AgainstNull<Func<bool>>(canExecute, o.gm(730801904));
			this.execute = execute;
			this.canExecute = canExecute;
		}
		public void Execute()
		{
			this.execute();
		}
		public bool CanExecute
		{
			get { return this.canExecute(); }
		}
		/// <summary>
		/// Binding targets only re-query CanExecute when this is called; the handler is copied
		/// first so an unsubscribe between check and call cannot null it.
		/// </summary>
		public void InvokeRefreshRequried(EventArgs e)
		{
			EventHandler eventHandler = this.CanExecuteChanged;
			if (eventHandler == null)
			{
				return;
			}
			eventHandler(this, e);
		}
	}
}
